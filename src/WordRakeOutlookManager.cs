/*
 * Runs a rake pass over the Word document behind an Outlook mail window, then handles accept and
 * reject for the suggestions, using a static kernel with Outlook bindings. The document is stored
 * in _doc, and every command builds a rake service from it through the kernel's builder. Commands
 * therefore act on whichever document was set last by PerformRake or by an Inspector overload. The
 * pass itself shows a modal progress form while a callback queued on the dispatcher steps the
 * operation to its end or until it is cancelled.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using WordRake.Core.Addin;
using WordRake.Core.Documents;
using WordRake.Core.Injection;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

using Application = Microsoft.Office.Interop.Word.Application;

namespace Telbeno.Zalsatia.WordRake
{
    public class WordRakeOutlookManager
    {
        /// <summary>
        /// Loop flag for RakeSubmission. It is reset to true on each run and then holds the result
        /// of each Advance call.
        /// </summary>
        bool continueRake = true;

        /// <summary>
        /// Static and shared by every instance. It is a separate kernel from the Word manager's,
        /// because it carries the Outlook bindings.
        /// </summary>
        private static DependencyKernel _kernel;
        /// <summary>
        /// The document that GetRakeService builds from. It is null until PerformRake or an
        /// Inspector overload sets it.
        /// </summary>
        Document _doc;
        private static WordRakeOutlookManager _wordRakeOutlookManager;
        /// <summary>
        /// Accept, AcceptGotoNext, Reject and RejectGotoNext set this to true when no suggestions
        /// remain after the action, and to false otherwise.
        /// </summary>
        public bool undoRake;
        /// <summary>
        /// Returns the same instance on every read and creates it on the first.
        /// </summary>
        public static WordRakeOutlookManager Current
        {
            get
            {
                if (_wordRakeOutlookManager == null)
                {
                    _wordRakeOutlookManager = new WordRakeOutlookManager();
                }
                return _wordRakeOutlookManager;
            }
        }

        /// <summary>
        /// Builds the kernel once and binds IVersionInfo to VersionImplementation after the
        /// built-in bindings. Later calls do nothing.
        /// </summary>
        public void InitWordRake()
        {
            if (_kernel == null)
            {
                _kernel = CreateKernel();
                _kernel.Bind<global::WordRake.Core.Addin.IVersionInfo>().To<VersionImplementation>();
            }
        }

        /// <summary>
        /// The window supplies both the document and its selected text. Exceptions are traced, and
        /// the method returns the flag as it stood when the failure happened.
        /// </summary>
        public bool PerformRake(IOfficeWindow insp)
        {
            bool hasPendingSuggestion = false;
            try
            {
                _doc = insp.Document;
                // A document that allows only reading is unprotected first so the rake can change
                // it. Other protection types are left as they are.
                if(_doc.ProtectionType == WdProtectionType.wdAllowOnlyReading)
                {
                    _doc.Unprotect();
                }
                // A null or empty selection selects the whole content so the pass covers all of
                // it.
                if(string.IsNullOrEmpty(insp.SelectedText))
                {
                    _doc.Content.Select();
                }
                global::WordRake.Engine.Logging.enable_Log(0x800F, string.Empty, Environment.MachineName, "ZALSATIARake");
                if (_kernel == null)
                {
                    _kernel = CreateKernel();
                    _kernel.Bind<global::WordRake.Core.Addin.IVersionInfo>().To<VersionImplementation>();
                }
                // The service is built from a context that wraps _doc, the same way GetRakeService
                // builds it.
                var builder = _kernel.Get<IBuilder<global::WordRake.Core.Word.WordDocumentWrapper, global::WordRake.Core.Word.WordDocumentContext>>();
                var rakeService = builder.BuildFromContext(new global::WordRake.Core.Word.WordDocumentContext(_doc)).RakeService;
                string wordRakeSentence = string.Empty;
                string wordRakeSuggestion = string.Empty;

                using (IRakeOperation rake = rakeService.Rake())
                {
                    var progressForm = new ProgressForm(DocumentOperation.RunWordRake, false);

                    // Stores the current thread's dispatcher the first time through; later passes
                    // reuse the stored one.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // Queued instead of run here, because ShowDialog blocks this thread until
                    // ProcessRake closes the form.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
                    {
                        ProcessRake(progressForm, rake);
                    }));
                    progressForm.Argument = rake;
                    progressForm.ShowDialog();

                    // Read after the dialog has closed, so it reflects the finished or cancelled
                    // pass.
                    hasPendingSuggestion = rakeService.HasPendingSuggestions;

                    wordRakeSentence = rake.Result.SentencesRaked.ToString();
                    wordRakeSuggestion = rake.Result.SuggestionsMade.ToString();
                }

                // Shown only when suggestions remain and the preference converts to true.
                if (hasPendingSuggestion && Convert.ToBoolean(Preferences.Current.ShowWordRakeMessageBox))
                {
                    CustomMessageBox.Show(
                        string.Format(CommonFunctions.GetFromResource("WordRakeCompleteMessage"), wordRakeSentence, wordRakeSuggestion),
                        TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, CustomMessageButtons.OK);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return hasPendingSuggestion;
        }

        /// <summary>
        /// Runs as the dispatcher callback. It traces exceptions from the loop and closes the form
        /// on every path so ShowDialog returns.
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
        /// Steps until Advance returns false or cancellation is requested. Progress is a percentage
        /// of TotalOperations; for example, 3 of 12 gives 25. DoEvents keeps the form responsive
        /// between steps.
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
        /// Builds the kernel if needed, then builds a rake service for _doc. _doc must already be
        /// set, because the context is made from it.
        /// </summary>
        IRakeService GetRakeService()
        {
            if (_kernel == null)
            {
                _kernel = CreateKernel();
                _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
            }
            var builder = _kernel.Get<IBuilder<global::WordRake.Core.Word.WordDocumentWrapper, global::WordRake.Core.Word.WordDocumentContext>>();
            return builder.BuildFromContext(new global::WordRake.Core.Word.WordDocumentContext(_doc)).RakeService;
        }

        /// <summary>
        /// Adds the core, Word and Outlook bindings, then a set chosen by the host process's
        /// product major version, then the Windows bindings.
        /// </summary>
        private DependencyKernel CreateKernel()
        {
            var kernel = new DependencyKernel();

            new CoreBindings().Apply(kernel);
            new global::WordRake.Core.Word.CoreWordBindings().Apply(kernel);
            new OutlookBindings().Apply(kernel);

            var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            // Only 14, 15 and 16 add a version-specific set; any other value adds none.
            switch (versionInfo.ProductMajorPart)
            {
                case 14:
                    new Outlook2010Bindings().Apply(kernel);
                    break;
                case 15:
                    new Outlook2013Bindings().Apply(kernel);
                    break;
                case 16:
                    new Outlook2016Bindings().Apply(kernel);
                    break;
            }
            new WindowsBindings().Apply(kernel);
            new OutlookWindowsBindings().Apply(kernel);

            return kernel;
        }

        /// <summary>
        /// Works on the stored document. It accepts the current suggestion without moving to the
        /// next one.
        /// </summary>
        public void Accept()
        {
            IRakeService rakeService = GetRakeService();
            rakeService.Accept();
            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else
            {
                undoRake = false;
            }
        }

        /// <summary>
        /// Accepts the suggestion and moves to the next one before checking whether any remain.
        /// </summary>
        public void AcceptGotoNext()
        {
            IRakeService rakeService = GetRakeService();
            rakeService.Accept();
            rakeService.GoToNext();
            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else
            {
                undoRake = false;
            }
        }

        /// <summary>
        /// Unlike the Word manager's Reject, this does not move the selection afterwards.
        /// </summary>
        public void Reject()
        {
            IRakeService rakeService = GetRakeService();
            rakeService.Reject();
            if (!rakeService.HasPendingSuggestions)
            {
                undoRake = true;
            }
            else
            {
                undoRake = false;
            }
        }

        public void RejectGotoNext()
        {
            IRakeService rakeService = GetRakeService();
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
        /// Rejects every suggestion and leaves undoRake unchanged.
        /// </summary>
        public void RejectAll()
        {
            IRakeService rakeService = GetRakeService();
            rakeService.RejectAll();
        }

        /// <summary>
        /// Closing the rake discards every suggestion that is still pending.
        /// </summary>
        public void CloseRake()
        {
            RejectAll();
        }

        /// <summary>
        /// Uses the document stored by the last call that set _doc.
        /// </summary>
        public bool HasPendingSuggestion()
        {
            IRakeService rakeService = GetRakeService();
            return rakeService.HasPendingSuggestions;
        }

        /// <summary>
        /// Switches _doc to the inspector's Word editor first, so later parameterless commands also
        /// act on this document.
        /// </summary>
        public bool HasPendingSuggestion(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            _doc = inspector.WordEditor;
            IRakeService rakeService = GetRakeService();
            return rakeService.HasPendingSuggestions;
        }

        /// <summary>
        /// Also replaces _doc with the inspector's editor before the service is built.
        /// </summary>
        public bool IsSuggestionSelected(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            _doc = inspector.WordEditor;
            IRakeService rakeService = GetRakeService();
            return rakeService.IsSuggestionSelected;
        }
    }
}
