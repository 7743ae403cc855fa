using System.Windows.Forms;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// What the work of a ProgressForm reports to it.
    /// </summary>
    public class ProgressViewModel
    {
        private readonly ProgressBar _bar;

        public ProgressViewModel(ProgressBar bar)
        {
            _bar = bar;
        }

        /// <summary>
        /// Moves the bar to this percentage, from 0 to 100.
        /// </summary>
        public void UpdateProgress(int percent)
        {
            _bar.Value = percent;
        }
    }
}
