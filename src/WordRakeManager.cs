/*
 * Runs a rake pass over a Word document and then handles the accept and reject commands for the
 * suggestions it produced, all through one dependency kernel kept in a static field. The kernel is
 * built lazily by InitWordRake, PerformRake, IsSuggestionSelected or HasPendingSuggestion, and the
 * accept and reject methods use it without building it, so one of those must run first.
 * PerformRake shows a modal progress form while a callback queued on the UI dispatcher steps the
 * rake operation to its end or until it is cancelled, and then reads the result counts. Each
 * command looks up the rake service for the given document and records in undoRake whether any
 * suggestions remain.
 */
using System;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Interop.Word;
using WordRake.Core;
using WordRake.Core.Addin;
using WordRake.Core.Documents;
using WordRake.Core.Injection;
using WordRake.Core.Word;
using Application = Microsoft.Office.Interop.Word.Application;
using Microsoft.CSharp.RuntimeBinder;
namespace Telbeno.Zalsatia.WordRake
{
    public class WordRakeManager
    {
        /// <summary>
        /// Loop flag for RakeSubmission. It is reset to true at the start of each run and then
        /// holds the result of each Advance call, so a false result ends the loop.
        /// </summary>
        bool continueRake = true;

        /// <summary>
        /// Static, so every instance shares it. It stays null until CreateKernel has run and the
        /// IVersionInfo binding has been added.
        /// </summary>
        private static DependencyKernel _kernel;
        static WordRakeManager _wordRakeManager;
        /// <summary>
        /// Accept, AcceptGotoNext, Reject and RejectGotoNext set this to true when the service
        /// reports no pending suggestions after the action, and to false otherwise. RejectAll
        /// leaves it unchanged.
        /// </summary>
        public bool undoRake;

        public WordRakeManager()
        {
        }

        /// <summary>
        /// Set only by PerformRake, to the document last raked.
        /// </summary>
        private Document _doc { get; set; }

        /// <summary>
        /// Returns the same instance on every read and creates it on the first.
        /// </summary>
        public static WordRakeManager Current
        {
            get
            {
                if (_wordRakeManager == null)
                {
                    _wordRakeManager = new WordRakeManager();
                }
                return _wordRakeManager;
            }
        }

        /// <summary>
        /// Builds the kernel once, and later calls do nothing while _kernel is set. IVersionInfo is
        /// bound after the built-in bindings so the engine reads its version details from
        /// VersionImplementation.
        /// </summary>
        public void InitWordRake()
        {
            if (_kernel == null)
            {
                _kernel = CreateKernel();
                _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
            }
        }

        /// <summary>
        /// Returns whether the service still has pending suggestions after the pass. An exception
        /// is only traced, and the method then returns whatever the flag held at that point, which
        /// is false if the failure came before the dialog closed.
        /// </summary>
        public bool PerformRake(Document doc)
        {
            bool hasPendingSuggestion = false;
            try
            {
                _doc = doc;

                // When there is no selection, or its text is zero or one character long, the whole
                // document content is selected so the pass covers all of it.
                if (_doc.ActiveWindow.Selection == null || _doc.ActiveWindow.Selection.Text.Length <= 1)
                {
                    _doc.Content.Select();
                }
                global::WordRake.Engine.Logging.enable_Log(0x800F, string.Empty, Environment.MachineName, "ZALSATIARake");
                // This is the same lazy setup as InitWordRake, so a rake works even if
                // InitWordRake was never called.
                if (_kernel == null)
                {
                    _kernel = CreateKernel();
                    _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
                }
                IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
                IRakeService rakeService = services.GetRakeServiceForContext(doc);
                string wordRakeSentence = string.Empty;
                string wordRakeSuggestion = string.Empty;
                // The lease is taken on the document's active window. It is disposed together with
                // the operation, after the dialog has closed and the counts have been read.
                using (var lease = services.CreateRakeLease(doc.ActiveWindow))
                {
                    using (IRakeOperation rake = rakeService.Rake())
                    {
                        var progressForm = new ProgressForm(DocumentOperation.RunWordRake, false);

                        // Stores the current thread's dispatcher the first time through; later
                        // passes reuse the stored one.
                        if (UIThreadSynchronization.Dispatcher == null)
                        {
                            UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        }
                        // The stepping loop is queued at Render priority instead of being run
                        // here. ShowDialog below blocks this thread until the form closes, and
                        // ProcessRake closes the form when the loop ends.
                        UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
                        {
                            ProcessRake(progressForm, rake);
                        }));
                        progressForm.Argument = rake;
                        progressForm.ShowDialog();

                        // Read after the dialog has closed, so it reflects the finished or
                        // cancelled pass.
                        hasPendingSuggestion = rakeService.HasPendingSuggestions;

                        wordRakeSentence = rake.Result.SentencesRaked.ToString();
                        wordRakeSuggestion = rake.Result.SuggestionsMade.ToString();
                    }
                }

                // The completion message appears only when suggestions remain and the preference
                // converts to true. It fills the resource format with the sentence and suggestion
                // counts.
                if (hasPendingSuggestion && Convert.ToBoolean(Preferences.Current.ShowWordRakeMessageBox))
                {
                    CustomMessageBox.Show(
                        string.Format(CommonFunctions.GetFromResource("WordRakeCompleteMessage"), wordRakeSentence, wordRakeSuggestion),
                        TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.OK);
                }
                var userName = doc.Application.UserName;
                // When Word's user name is empty or equals the literal checked here, it is
                // replaced by the Windows user name, and the initials are derived from that name.
                if (string.IsNullOrEmpty(userName) || (userName == "WordRake"))
                {
                    doc.Application.UserName = Environment.UserName;
                    // The first two letters of the Windows user name become the initials; a
                    // one-letter name gives a one-letter initial.
                    doc.Application.UserInitials = Environment.UserName.Substring(0, Math.Min(2, Environment.UserName.Length)).ToUpperInvariant();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return hasPendingSuggestion;
        }

        /// <summary>
        /// Runs as the dispatcher callback. Exceptions from the loop are traced here and do not
        /// escape the callback, and the form is closed on every path so the blocked ShowDialog
        /// returns.
        /// </summary>
        void ProcessRake(ProgressForm progressForm, IRakeOperation rake)
        {
            try
            {
                RakeSubmission(progressForm, rake);
            }
            catch (Exception ex)
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }
                AddInTrace.WriteException(ex);

            }
            finally
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }
            }

        }

        /// <summary>
        /// Steps the operation until Advance returns false or the form's cancel token is set.
        /// Progress is OperationsCompleted as a percentage of TotalOperations; for example, 7 of 20
        /// gives 7*100/20 = 35. DoEvents lets the form repaint and receive a cancel click between
        /// steps, because the loop occupies the UI thread.
        /// </summary>
        void RakeSubmission(ProgressForm progress, IRakeOperation rake)
        {
            try
            {
                continueRake = true;
                while (continueRake && !progress.CancelToken.IsCancellationRequested){
                    continueRake = rake.Advance();
                    progress.ViewModel.UpdateProgress(rake.OperationsCompleted * 100 / rake.TotalOperations);
                    System.Windows.Forms.Application.DoEvents();
                    
                }
                IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
                IRakeService rakeService = services.GetRakeServiceForContext(_doc);
            }
            catch (Exception)
            {
                if (progress != null)
                {
                    progress.Close();
                }
                // Rethrows after closing the form so ProcessRake can trace the exception.
                throw;
            }
            finally
            {
                if (progress != null)
                {
                    progress.Close();
                }
            }
        }

        /// <summary>
        /// Builds a new kernel. The shared core and Word bindings go in first, then a set chosen by
        /// the product major version of the host process's main module, then the Windows bindings.
        /// </summary>
        private DependencyKernel CreateKernel()
        {
            var kernel = new DependencyKernel();

            new CoreBindings().Apply(kernel);
            new global::WordRake.Core.Word.CoreWordBindings().Apply(kernel);
            new WordBindings().Apply(kernel);

            var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);


            // The values 12, 14, 15 and 16 each add the binding set named for that release. Any
            // other value adds none, so the kernel keeps only the common bindings.
            switch (versionInfo.ProductMajorPart)
            {
                case 12:
                    new Word2007Bindings().Apply(kernel);
                    break;
                case 14:
                    new Word2010Bindings().Apply(kernel);
                    break;
                case 15:
                    new Word2013Bindings().Apply(kernel);
                    break;
                case 16:
                    new Word2016Bindings().Apply(kernel);
                    break;
            }
            new WindowsBindings().Apply(kernel);
            new WordWindowsBindings().Apply(kernel);

            return kernel;
        }

        /// <summary>
        /// Needs _kernel to be built already, because this method does not create it. It accepts
        /// the current suggestion without moving to the next one.
        /// </summary>
        public void Accept(Document doc)
        {
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            rakeService.Accept();

            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else {
                undoRake = false;
            }
        }

        /// <summary>
        /// Accepts the suggestion, then moves to the next one before checking whether any remain.
        /// </summary>
        public void AcceptGotoNext(Document doc)
        {
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            rakeService.Accept();
            rakeService.GoToNext();
            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else {
                undoRake = false;
            }
        }

        /// <summary>
        /// After the rejection, Word's Selection.Move with its defaults collapses the selection and
        /// moves it one character, so the rejected text is no longer selected.
        /// </summary>
        public void Reject(Document doc)
        {
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            rakeService.Reject();
            doc.Content.Application.Selection.Move();
            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else {
                undoRake = false;
            }
        }

        /// <summary>
        /// Rejects the suggestion and moves to the next one. Unlike Reject, it does not move the
        /// Word selection.
        /// </summary>
        public void RejectGotoNext(Document doc)
        {
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            rakeService.Reject();
            rakeService.GoToNext();
            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else {
                undoRake = false;
            }
        }

        /// <summary>
        /// Rejects every suggestion and leaves undoRake unchanged. The Word selection is moved only
        /// when its text is longer than one character.
        /// </summary>
        public void RejectAll(Document doc)
        {
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            rakeService.RejectAll();
            if (doc.ActiveWindow.Selection != null && doc.ActiveWindow.Selection.Text.Length > 1)
            {
               doc.Content.Application.Selection.Move();
            }
        }

        /// <summary>
        /// Closing the rake discards every suggestion that is still pending.
        /// </summary>
        public void CloseRake(Document doc)
        {
            RejectAll(doc);
        }

        /// <summary>
        /// Builds the kernel if needed, so this can be called before any rake has run.
        /// </summary>
        public bool IsSuggestionSelected(Document doc)
        {
            if (_kernel == null)
            {
                _kernel = CreateKernel();
                _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
            }
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            return rakeService.IsSuggestionSelected;
        }

        /// <summary>
        /// Builds the kernel if needed, then asks the service for this document whether suggestions
        /// are pending.
        /// </summary>
        public bool HasPendingSuggestion(Document doc)
        {
            if (_kernel == null)
            {
                _kernel = CreateKernel();
                _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
            }
            IWordServiceProvider services = _kernel.Get<IWordServiceProvider>();
            IRakeService rakeService = services.GetRakeServiceForContext(doc);
            return rakeService.HasPendingSuggestions;
        }
    }
}
