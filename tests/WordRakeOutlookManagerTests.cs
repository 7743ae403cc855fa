/*
 * Drives the singleton Outlook manager through read-only Word editors wrapped in Inspector
 * objects, each test on the shared UI thread. PerformRake takes an InspectorWindow and remembers
 * its message. The review calls without arguments then act on that message, while a query given an
 * inspector points the manager at that inspector's message from then on.
 */
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using WordRake.Core.Outlook;
using Xunit;

namespace Telbeno.Zalsatia.WordRake.Tests
{
    /// <summary>
    /// The Outlook manager as the ribbon calls it, on stand-in messages.
    /// </summary>
    public class WordRakeOutlookManagerTests
    {
        private readonly WordRakeOutlookManager _manager = WordRakeOutlookManager.Current;

        public WordRakeOutlookManagerTests()
        {
            Preferences.Current.ShowWordRakeMessageBox = false;
        }

        /// <summary>
        /// The editor is returned through the out parameter so that tests can check its protection,
        /// selection and text after the manager has worked on the Inspector.
        /// </summary>
        private static Inspector ReadOnlyMessage(out Document editor)
        {
            editor = new Document(WordRakeManagerTests.Wordy);
            editor.Protect(WdProtectionType.wdAllowOnlyReading);
            return new Inspector(editor);
        }

        [Fact]
        public void PerformRake_UnprotectsAReadOnlyMessage_AndRakesTheWholeBodyWithNoSelection()
        {
            UiThread.Run(() =>
            {
                Document editor;
                Inspector inspector = ReadOnlyMessage(out editor);
                // The rake first lifts the read-only protection, and with nothing selected it
                // reviews the whole body, so the first "in order to" ends up selected.
                Assert.True(_manager.PerformRake(new InspectorWindow(inspector)));
                Assert.Equal(WdProtectionType.wdNoProtection, editor.ProtectionType);
                Assert.Equal("in order to", editor.ActiveWindow.Selection.Text);
            });
        }

        [Fact]
        public void Review_AppliesEachChoiceToTheLastMessage_AndQueriesRepointIt()
        {
            UiThread.Run(() =>
            {
                Document editor;
                Inspector inspector = ReadOnlyMessage(out editor);
                _manager.PerformRake(new InspectorWindow(inspector));
                Assert.True(_manager.IsSuggestionSelected(inspector));

                // These calls take no message and act on the inspector raked last, following the
                // same sequence as the Word review test.
                _manager.RejectGotoNext();
                Assert.False(_manager.undoRake);
                _manager.AcceptGotoNext();
                Assert.Equal("Due to the fact that", editor.ActiveWindow.Selection.Text);
                _manager.Accept();
                Assert.False(_manager.undoRake);
                Assert.Equal("We met in order to plan. It was late. Because it rained, we left in order to rest.", editor.Content.Text);

                int last = editor.Content.Text.LastIndexOf("in order to", System.StringComparison.Ordinal);
                editor.Range(last, last + "in order to".Length).Select();
                _manager.Reject();
                Assert.True(_manager.undoRake);
                Assert.False(_manager.HasPendingSuggestion());

                _manager.PerformRake(new InspectorWindow(inspector));
                var other = new Inspector(new Document(WordRakeManagerTests.Wordy));
                // Querying the unraked inspector makes it the current message, so the query
                // without arguments that follows also reports false; querying the raked inspector
                // points back to it, so RejectAll clears that message's suggestions.
                Assert.False(_manager.HasPendingSuggestion(other));
                Assert.False(_manager.HasPendingSuggestion());
                Assert.True(_manager.HasPendingSuggestion(inspector));
                _manager.RejectAll();
                Assert.False(_manager.HasPendingSuggestion());

                _manager.PerformRake(new InspectorWindow(inspector));
                // A fresh rake of the same message is closed at once, and afterwards no suggestion
                // is pending.
                _manager.CloseRake();
                Assert.False(_manager.HasPendingSuggestion(inspector));
            });
        }
    }
}
