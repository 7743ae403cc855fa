/*
 * A dialog window that runs caller-supplied work on a BackgroundWorker and shows its progress. The
 * caller subscribes DoWork and WorkCompleted and sets Argument before showing the window. On load,
 * the window captures the UI SynchronizationContext, creates a fresh cancellation source and
 * starts the worker with Argument. Progress sent through SetProgress goes to the status bar only
 * when the value changes. On completion, the window stores Result, raises WorkCompleted, sets
 * ScreenResult and closes itself.
 */
using System;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : Window, IDisposable
    {
        
        /// <summary>
        /// Captured in WindowLoaded, so it stays null until the window has loaded; DoWork handlers
        /// use it to run calls on the UI thread.
        /// </summary>
        public SynchronizationContext uiContext;

        private CancellationTokenSource cancelSource;
        private CancellationToken cancelToken;

        public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);
        public event DoWorkEventHandler DoWork;

        public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);
        public event RunWorkerCompletedEventHandler WorkCompleted;

        public object Argument { get; set; }

        public RunWorkerCompletedEventArgs Result { get; private set; }

        public BackgroundWorker worker { get; set; }

        public bool CancellationPending
        {
            get { return worker.CancellationPending; }
        }

        /// <summary>
        /// True only when the work ended with no error and no cancellation of the worker or the
        /// token.
        /// </summary>
        public bool ScreenResult { get; set; }

        /// <summary>
        /// Holds the last percent passed to ReportProgress, so SetProgress can skip repeats.
        /// </summary>
        private double lastPercent;
        private string lastStatus;

        public CancellationToken CancelToken
        {
            get { return cancelToken; }
            set { cancelToken = value; }
        }

        /// <summary>
        /// Any exception while building the window or wiring the worker is swallowed.
        /// </summary>
        public ProgressBar()
        {
            try
            {
                InitializeComponent();

                worker = new BackgroundWorker();

                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;

                worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
                worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);                
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Argument must already be set here, because it is handed to RunWorkerAsync on each load.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {

                Result = null;
                progressIndicator.Value = progressIndicator.Minimum;

                uiContext = SynchronizationContext.Current;

                lastPercent = progressIndicator.Minimum;

                cancelSource = new CancellationTokenSource();
                CancelToken = cancelSource.Token;

                // Cancelling the token also asks the worker to stop, so both cancellation paths
                // reach CancellationPending.
                CancelToken.Register(() => {
                                            worker.CancelAsync();
                                      });



                worker.RunWorkerAsync(Argument);

                this.UpdateLayout();                
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc	);
            }
        }

        /// <summary>
        /// Runs on the worker thread and passes this window, not the worker, as sender, so handlers
        /// can reach Argument and uiContext.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (DoWork != null)
            {
                 DoWork(this, e);
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Zero and out-of-range values are ignored, so the bar stays indeterminate until the
            // first positive in-range percent; with a 0–100 range, 50 sets Value to 50.
            if (e.ProgressPercentage >= pbStatus.Minimum && e.ProgressPercentage <= pbStatus.Maximum && e.ProgressPercentage > 0)
            {
                pbStatus.IsIndeterminate = false;
                pbStatus.Value = e.ProgressPercentage;
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            Result = e;

            // WorkCompleted is raised before ScreenResult is updated, so its handlers still see
            // the previous value.
            if (WorkCompleted != null)
            {
                 WorkCompleted(this, e);
            }

            if (e.Error != null)
            {

                ScreenResult = false;
            }
            else if (e.Cancelled || CancelToken.IsCancellationRequested)
            {
                ScreenResult = false;         
            }
            else
            {
                ScreenResult = true;
            }

            

            // Closing the window ends the ShowDialog call that opened it.
            Close();
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            worker.CancelAsync();
            cancelSource.Cancel();
            
            btnCancel.IsEnabled = false;
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Called from the worker thread; reporting 42 twice in a row raises ProgressChanged only
        /// once.
        /// </summary>
        public void SetProgress(int percent)
        {


            if (percent != lastPercent)
            {
                lastPercent = percent;
                worker.ReportProgress(percent);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                base.OnMouseLeftButtonDown(e);
                this.DragMove();
            }
            catch (Exception)
            {
                
            }
            
        }


        #region IDisposable implementation

        /// <summary>
        /// Releases both the worker and the cancellation source created in WindowLoaded.
        /// </summary>
        public void Dispose()
        {
            worker.Dispose();
            cancelSource.Dispose();
        }


        #endregion
    }
}
