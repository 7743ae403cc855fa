using System.Windows.Threading;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// Holds the UI thread's dispatcher, on which work for the UI thread is queued.
    /// </summary>
    public static class UIThreadSynchronization
    {
        /// <summary>
        /// Null until a manager captures the UI thread's dispatcher.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }
    }
}
