using System;
using System.Threading;
using System.ComponentModel;
using WordRake.Core;
using WordRake.Core.Branding;
using WordRake.Core.Configuration;
using WordRake.Core.Documents;
using WordRake.Core.Events;
using WordRake.Core.Injection;
using WordRake.Core.Word;
using WordRake.Core.Word.Events;
using Telbeno.Zalsatia.Logger;
using WrLogging = LoggingInterface;
using Word = Microsoft.Office.Interop.Word;
using System.Reflection;


namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>
    ///  WR manager handles the operations that communicate with the WordRake API for Word documents.
    /// </summary>
    public class WRManager
    {
        #region Instance Members

        // utilities 
        static WordKernel _kernel;
        private Word.Document _doc;

        /// <summary>
        /// Set by UpdateUI on the UI thread and read by the worker loop; false once Advance reports
        /// no more work.
        /// </summary>
        private bool continueRake = true;

        // singlton instance
        private static WRManager _wordRakeManager;

        #endregion // Members

        #region Public Methods

        #region Singleton implementation

        /// <summary>
        /// Lazily created and not synchronized, so it is meant to be reached from the Office UI
        /// thread only.
        /// </summary>
        public static WRManager Current
        {
            get
            {
                if (_wordRakeManager == null)
                    _wordRakeManager = new WRManager();
                return _wordRakeManager;
            }
        }
        #endregion

        /// <summary>
        ///    Main method to perform rake opration of WordRake on the doc.
        /// </summary>
        /// <param name="doc">Word document</param>
        public void PerformRake(Word.Document doc)
        {
            try
            {
                this._doc = doc;
                // With no selection, or one of at most one character such as a bare caret, the
                // whole document is selected so the rake covers all of it.
                if (this._doc.ActiveWindow.Selection == null || this._doc.ActiveWindow.Selection.Text.Length <= 1)
                    this._doc.Content.Select();                    

                // check  logging enabled or not
                WrLogging.Logging.enable_Log(32783, Environment.MachineName, "ZALSATIARake");

                // Get reference to WordRake kernel
                if (_kernel == null)
                    _kernel = CreateKernel();

                // Get appropriate Word shortcut for this context
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();

                // Get rake service for this context
                IRakeService rakeService = service.GetRakeServiceForContext(doc);

                // The lease and the rake operation stay alive until the modal progress window
                // closes, which happens only after the work has finished or been cancelled.
                using (service.CreateRakeLease(doc.ActiveWindow))
                {
                    using (IRakeOperation rakeOperation = rakeService.Rake())
                    {
                        ProgressBar progressBar = new ProgressBar();
                        progressBar.DoWork += new ProgressBar.DoWorkEventHandler(RakeSubmission_DoWork);
                        progressBar.WorkCompleted += new ProgressBar.RunWorkerCompletedEventHandler(RakeSubmission_WorkCompleted);

                        progressBar.Argument = rakeOperation;
                        progressBar.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Creates the Word WordRake kernel
        /// </summary>
        /// <returns>The kernel</returns>
        WordKernel CreateKernel()
        {
            WordKernel kernel = new WordKernel();
            return kernel;
        }

        /// <summary>
        /// Perform intiation of DoWork for background worker
        /// </summary>
        private void RakeSubmission_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Each engine step is marshalled back to the UI thread,
            // presumably because Word interop objects are used there.
            ProgressBar pb = (ProgressBar)sender;
            IRakeOperation operation = pb.Argument as IRakeOperation;

            try
            {
                continueRake = true;
                while (continueRake && !pb.worker.CancellationPending)
                {
                    // Send blocks until Advance returns, so continueRake is already updated when
                    // the loop condition is next checked.
                    pb.uiContext.Send(new SendOrPostCallback(UpdateUI), operation);
                    // The short sleep lets the UI thread handle input, such as the Cancel button,
                    // between steps.
                    Thread.Sleep(10);
                    // Integer percentage; for example, 3 of 8 operations gives 300/8 = 37. A
                    // TotalOperations of zero throws here, and that ends the work with an error.
                    pb.SetProgress(operation.OperationsCompleted * 100 / operation.TotalOperations);
                }

                // Marks the result as cancelled, so the progress window returns ScreenResult
                // false.
                if (pb.worker.CancellationPending)
                    e.Cancel = true;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Update progress Bar 
        /// </summary>
        private void UpdateUI(Object state)
        {
            IRakeOperation operation = state as IRakeOperation;
            continueRake = operation.Advance();
        }

        /// <summary>
        /// Handles the WorkCompleted event of the RakeSubmission control.
        /// </summary>
        private void RakeSubmission_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            ProgressBar pb = null;

            try
            {
                // Unsubscribes so that the handlers do not keep the closed progress window
                // referenced.
                pb = sender as ProgressBar;
                pb.DoWork -= new ProgressBar.DoWorkEventHandler(RakeSubmission_DoWork);
                pb.WorkCompleted -= new ProgressBar.RunWorkerCompletedEventHandler(RakeSubmission_WorkCompleted);

                if (e.Error != null)
                {
                    // Logs the inner exception, or the error itself when it has none.
                    AddInTrace.WriteException(e.Error.InnerException ?? e.Error);
                }

                if (e.Cancelled == true)
                {
                    try
                    {
                        IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                        IRakeService rs = service.GetRakeServiceForContext(_doc);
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
        /// accept the suggestion 
        /// </summary>
        /// <param name="doc">Word document</param>
        public void Accept(Word.Document doc)
        {
            try
            {
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                IRakeService rs = service.GetRakeServiceForContext(doc);
                rs.Accept();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Accept the suggestion and go to nex one 
        /// </summary>
        /// <param name="doc">word document</param>
        public void AcceptGotoNext(Word.Document doc)
        {
            try
            {
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                IRakeService rs = service.GetRakeServiceForContext(doc);
                rs.Accept();
                rs.GoToNext();

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reject the Suggestion
        /// </summary>
        /// <param name="doc">Word document</param>
        public void Reject(Word.Document doc)
        {
            try
            {
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                IRakeService rs = service.GetRakeServiceForContext(doc);
                rs.Reject();
                // Passing Missing for both arguments leaves unit and count to Word's defaults,
                // which collapses the selection after the rejected suggestion.
                object unit = Missing.Value;
                object count = Missing.Value;
                doc.Content.Application.Selection.Move(ref unit, ref count);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reject the suggestion and go to next one.
        /// </summary>
        /// <param name="doc">Word document</param>
        public void RejectGotoNext(Word.Document doc)
        {
            try
            {
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                IRakeService rs = service.GetRakeServiceForContext(doc);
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
        /// <param name="doc">Word document</param>
        public void RejectAll(Word.Document doc)
        {
            try
            {
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                IRakeService rs = service.GetRakeServiceForContext(doc);
                rs.RejectAll();

                if (doc.ActiveWindow.Selection != null && doc.ActiveWindow.Selection.Text.Length > 1)
                {
                    object unit = Missing.Value; ;
                    object count = Missing.Value; ;
                    doc.Content.Application.Selection.Move(ref unit, ref count);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// check if space doc has suggestion to return
        /// </summary>
        /// <param name="doc">Word document</param>
        /// <returns></returns>
        public bool IsDocHasPendingSuggestion(Word.Document doc)
        {
            // The kernel is created here too, because this may be called before any rake has run.
            try
            {

                // Get reference to WordRake kernel
                if (_kernel == null)
                    _kernel = CreateKernel();

                // Get appropriate Word shortcut for this context
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();

                // Get rake service for this context
                IRakeService rs = service.GetRakeServiceForContext(doc);
                // Any failure is logged and reported as no pending suggestions.
                return rs.HasPendingSuggestions;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// check if Suggestion is on
        /// </summary>
        /// <param name="doc">Word document</param>
        /// <returns></returns>
        public bool IsSuggestionSelected(Word.Document doc)
        {
            try
            {
                IWordServiceProvider service = _kernel.Get<IWordServiceProvider>();
                IRakeService rs = service.GetRakeServiceForContext(doc);
                return rs.IsSuggestionSelected;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        #endregion // Public Methods

    }

}
