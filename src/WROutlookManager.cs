/*
 * Drives WordRake operations for Outlook items through a lazily created singleton. A rake runs on
 * a ProgressBar: its DoWork handler loops on the worker thread and marshals each Advance step to
 * the UI thread through uiContext, then reports the completed percentage. The completion handler
 * detaches both handlers and logs any error. Each public suggestion action gets the rake service
 * from GetRakeService, and exceptions are logged rather than passed to the caller.
 */
using System;
using System.Threading;
using System.ComponentModel;
using WordRake.Core;
using WordRake.Core.Configuration;
using WordRake.Core.Documents;
using WordRake.Core.Events;
using WordRake.Core.Injection;
using WordRake.Core.Outlook;
using WordRake.Core.Outlook.Events;
using Telbeno.Zalsatia.Logger;
using WrLogging = LoggingInterface;
using Word = Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Inspector = Microsoft.Office.Interop.Outlook.Inspector;


namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>
    ///  WR manager handles the operations that communicate with the WordRake API for Outlook items.
    /// </summary>
    public partial class WROutlookManager
    {
        #region Instance Members

        // Utilities
        static OutlookKernel _kernel;
        /// <summary>
        /// Set by RejectAll and HasPendingSuggestion before they use the rake service.
        /// </summary>
        Word.Document _doc;

        /// <summary>
        /// Written on the UI thread by UpdateUI and read by the worker loop; false ends the loop.
        /// </summary>
        private bool continueRake = true;

        // singlton instance
        private static WROutlookManager outlookManager;

        #endregion // Members

        #region Public Methods

        #region Singleton implementation

        /// <summary>
        /// The instance is created on first access and reused for every later call.
        /// </summary>
        public static WROutlookManager Current
        {
            get
            {
                if (outlookManager == null)
                {
                    outlookManager = new WROutlookManager();
                }
                return outlookManager;
            }
        }

        #endregion

        /// <summary>
        /// Perform intiation of DoWork for background worker
        /// </summary>
        private void RakeSubmission_DoWork(object sender, DoWorkEventArgs e)
        {
            // The sender is the ProgressBar window, because it raises DoWork with itself as the
            // sender.
            ProgressBar pb = (ProgressBar)sender;
            IRakeOperation operation = pb.Argument as IRakeOperation;

            try
            {
                // Reset for each run, because the singleton keeps the value left by the previous
                // run.
                continueRake = true;
                while (continueRake && !pb.worker.CancellationPending)
                {
                    // Send blocks until Advance has finished on the UI thread, so each pass
                    // handles exactly one step.
                    pb.uiContext.Send(new SendOrPostCallback(UpdateUI), operation);
                    Thread.Sleep(10);
                    // Integer percent, for example 3 of 12 operations completed gives 25. A zero
                    // TotalOperations throws here, and the exception reaches WorkCompleted as
                    // e.Error.
                    pb.SetProgress(operation.OperationsCompleted * 100 / operation.TotalOperations);
                }

                // Setting Cancel makes e.Cancelled true in RakeSubmission_WorkCompleted.
                if (pb.worker.CancellationPending)
                    e.Cancel = true;

            }
            catch (Exception)
            {
                // Rethrowing lets BackgroundWorker capture the exception into the completion
                // arguments' Error.
                throw;
            }
        }

        /// <summary>
        /// Update progress Bar 
        /// </summary>
        private void UpdateUI(Object state)
        {
            // Runs on the UI thread through uiContext.Send.
            try
            {

                IRakeOperation operation = state as IRakeOperation;
                // If Advance throws, the exception is logged and the loop stops.
                continueRake = operation.Advance();                
            }
            catch (Exception ex)
            {
                continueRake = false;
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles the WorkCompleted event of the RakeSubmission control.
        /// </summary>
        private void RakeSubmission_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            ProgressBar pb = null;

            try
            {
                pb = sender as ProgressBar;
                // Detaching both handlers keeps this singleton from staying subscribed to a window
                // that has already closed.
                pb.DoWork -= new ProgressBar.DoWorkEventHandler(RakeSubmission_DoWork);
                pb.WorkCompleted -= new ProgressBar.RunWorkerCompletedEventHandler(RakeSubmission_WorkCompleted);

                if (e.Error != null)
                {
                    // Logs the inner exception when there is one, otherwise the error itself.
                    AddInTrace.WriteException(e.Error.InnerException ?? e.Error);
                }

                if (e.Cancelled == true)
                {
                    try
                    {
                        IRakeService rs = GetRakeService();
                    }
                    catch (Exception ex)
                    {
                        AddInTrace.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Creates the Outlook WordRake kernel
        /// </summary>
        /// <returns>The kernel</returns>
        OutlookKernel CreateKernel()
        {

            OutlookKernel kernel = new OutlookKernel();
            return kernel;
        }

        /// <summary>
        /// accept the suggestion
        /// </summary>
        public void Accept()
        {
            // Failures are only logged, so the caller is not told when the action fails.
            try
            {
                IRakeService rs = GetRakeService();
                rs.Accept();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// accept the suggestion and go to next one.
        /// </summary>
        public void AcceptGotoNext()
        {
            try
            {
                IRakeService rs = GetRakeService();
                // Accept runs before GoToNext, so the move happens after the current suggestion is
                // applied.
                rs.Accept();
                rs.GoToNext();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// reject the suggestion
        /// </summary>
        public void Reject()
        {
            try
            {
                IRakeService rs = GetRakeService();
                rs.Reject();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// reject the suggestion and go to next one
        /// </summary>
        public void RejectGotoNext()
        {
            try
            {
                IRakeService rs = GetRakeService();
               rs.Reject();
                rs.GoToNext();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reject all suggestions
        /// </summary>
        /// <param name="insp">Office window</param>
        public void RejectAll(IOfficeWindow insp)
        {
           // The as cast yields null when the window's Document is not a Word document, and that
           // null is passed on.
           _doc = insp.Document as Word.Document;
           RejectAllWithDoc(_doc);
        }

        /// <summary>
        /// check if has pendding suggestion
        /// </summary>
        /// <param name="inspector">Outlook inspector</param>
        /// <returns></returns>
        public bool HasPendingSuggestion(Inspector inspector)
        {
            bool status;
            try
            {
                // A null inspector or missing WordEditor returns false without changing _doc.
                if (inspector != null && inspector.WordEditor != null)
                {
                    // The inspector's editor replaces _doc before GetRakeService is called.
                    _doc = inspector.WordEditor;

                    IRakeService rs = GetRakeService();
                    status = rs.HasPendingSuggestions;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }

            return status;
        }
        #endregion // Public Methods
    }
}
