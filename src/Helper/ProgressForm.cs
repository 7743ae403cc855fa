using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The modal progress dialog of a document operation: a line of text, a progress bar and a
    /// Cancel button. Its work is queued on the UI thread's dispatcher before ShowDialog, runs
    /// while the dialog is shown, and closes it when it ends.
    /// </summary>
    public class ProgressForm : Form
    {
        #region Members

        private readonly CancellationTokenSource _cancelSource = new CancellationTokenSource();
        private readonly Button _cancelButton;

        #endregion

        /// <summary>
        /// isIndeterminate: whether the bar runs without a percentage.
        /// </summary>
        public ProgressForm(DocumentOperation operation, bool isIndeterminate)
        {
            Text = TelbenoConfiguration.TelbenoConfigurationInstance.BrandName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 110);

            var operationText = new Label { Text = CommonFunctions.GetFromResource(operation.ToString()), Location = new Point(12, 12), AutoSize = true };
            var bar = new ProgressBar { Location = new Point(12, 40), Size = new Size(376, 20), Style = isIndeterminate ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous };
            _cancelButton = new Button { Text = CommonFunctions.GetFromResource("Cancel"), Location = new Point(313, 75), Size = new Size(75, 25) };
            _cancelButton.Click += CancelButton_Click;
            Controls.AddRange(new Control[] { operationText, bar, _cancelButton });

            ViewModel = new ProgressViewModel(bar);
        }

        #region Properties

        /// <summary>
        /// What the caller hands the dialog's work.
        /// </summary>
        public object Argument { get; set; }

        public ProgressViewModel ViewModel { get; private set; }

        /// <summary>
        /// Cancelled by the Cancel button.
        /// </summary>
        public CancellationToken CancelToken
        {
            get { return _cancelSource.Token; }
        }

        #endregion

        /// <summary>
        /// A Windows Forms loop does not run the dispatcher's queue, so once the dialog is shown a
        /// dispatcher frame runs the queued work, and ends when the queue is down to Background.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Cancels once: the button is disabled after.
            _cancelButton.Enabled = false;
            _cancelSource.Cancel();
        }
    }
}
