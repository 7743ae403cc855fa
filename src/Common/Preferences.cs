namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The user's preferences, reached through Current.
    /// </summary>
    public class Preferences
    {
        private static readonly Preferences _current = new Preferences();

        public Preferences()
        {
            ShowWordRakeMessageBox = true;
        }

        public static Preferences Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Whether a finished rake shows its completion message; on unless turned off.
        /// </summary>
        public bool ShowWordRakeMessageBox { get; set; }
    }
}
