/*
 * Drives the singleton Word manager the way the ribbon does, each test on the shared UI thread
 * through UiThread.Run, against documents built from the Wordy sentence. A test first calls
 * PerformRake to find and select the first suggestion, then steps through the review calls and
 * checks the selection, the document text and the undoRake flag. State lives in the one
 * WordRakeManager instance and its static kernel, so each test begins with a rake of its own and
 * never relies on an earlier test's suggestions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Xunit;

namespace Telbeno.Zalsatia.WordRake.Tests
{
    /// <summary>
    /// The Word manager as the ribbon calls it, on stand-in documents.
    /// </summary>
    public class WordRakeManagerTests
    {
        /// <summary>
        /// Four suggestions: "in order to", "very ", "Due to the fact that", "in order to".
        /// </summary>
        internal const string Wordy = "We met in order to plan. It was very late. Due to the fact that it rained, we left in order to rest.";

        /// <summary>
        /// Current hands every test the same instance, so fields such as undoRake carry over from
        /// test to test and are only read after this test's own calls.
        /// </summary>
        private readonly WordRakeManager _manager = WordRakeManager.Current;

        public WordRakeManagerTests()
        {
            // xUnit builds a new instance of the class for each test, so this preference is turned
            // off again before every test.
            Preferences.Current.ShowWordRakeMessageBox = false;
        }

        /// <summary>
        /// Wordy's characters 25 to 42 span "It was very late.", so the rake stays inside that
        /// sentence and first selects "very ". The range 0 to 1 is a single character, which counts
        /// as no selection, so the whole document is raked and the first "in order to" comes first.
        /// </summary>
        [Theory]
        [InlineData(0, 1, "in order to")]
        [InlineData(25, 42, "very ")]
        public void PerformRake_RakesTheSelectionOfMoreThanOneCharacter_ElseTheWholeDocument(int start, int end, string firstSuggestion)
        {
            UiThread.Run(() =>
            {
                var doc = new Document(Wordy);
                doc.Range(start, end).Select();
                Assert.True(_manager.PerformRake(doc));
                Assert.Equal(firstSuggestion, doc.ActiveWindow.Selection.Text);
            });
        }

        [Fact]
        public void PerformRake_ReturnsFalseWithNothingToReview_AndSetsAnEmptyOrWordRakeUserName()
        {
            UiThread.Run(() =>
            {
                var doc = new Document("Plain words here.");
                doc.Application.UserName = "WordRake";
                // With no wordy phrase the rake has nothing to review and returns false, but the
                // user name is still checked afterwards.
                Assert.False(_manager.PerformRake(doc));
                Assert.Equal(Environment.UserName, doc.Application.UserName);
                // The expected initials are the first two characters of the login name in upper
                // case, so a login of "ann" gives "AN".
                Assert.Equal(new string(Environment.UserName.Take(2).ToArray()).ToUpperInvariant(), doc.Application.UserInitials);

                var named = new Document(Wordy);
                named.Application.UserName = "Ann Lee";
                _manager.PerformRake(named);
                Assert.Equal("Ann Lee", named.Application.UserName);
                // A name other than "WordRake" is left as it is, and the initials are expected to
                // be empty.
                Assert.Equal(string.Empty, named.Application.UserInitials);
            });
        }

        [Fact]
        public void PerformRake_HandsTheEngineTheAddInsNameAndVersion()
        {
            UiThread.Run(() =>
            {
                _manager.PerformRake(new Document(Wordy));
                // The rake appends a line to ZALSATIARake.log in the temp folder, and only its
                // newest line is checked for "name version".
                string line = File.ReadAllLines(Path.Combine(Path.GetTempPath(), "ZALSATIARake.log")).Last();
                AssemblyName addIn = typeof(WordRakeManager).Assembly.GetName();
                Assert.Contains(addIn.Name + " " + addIn.Version, line);
            });
        }

        [Fact]
        public void Review_AppliesEachChoice_AndSetsUndoRakeOnceNothingIsLeft()
        {
            UiThread.Run(() =>
            {
                var doc = new Document(Wordy);
                _manager.PerformRake(doc);

                // Rejecting the first "in order to" leaves the text unchanged and moves on to the
                // second suggestion.
                _manager.RejectGotoNext(doc);
                Assert.Equal("very ", doc.ActiveWindow.Selection.Text);
                Assert.False(_manager.undoRake);

                _manager.AcceptGotoNext(doc);
                Assert.Equal("Due to the fact that", doc.ActiveWindow.Selection.Text);
                Assert.False(_manager.undoRake);

                // Accept replaces "Due to the fact that" with "Because" but does not move on, and
                // the final "in order to" is still pending, so undoRake stays false.
                _manager.Accept(doc);
                Assert.False(_manager.undoRake);
                string text = doc.Content.Text;
                Assert.Equal("We met in order to plan. It was late. Because it rained, we left in order to rest.", text);

                int last = text.LastIndexOf("in order to", StringComparison.Ordinal);
                doc.Range(last, last + "in order to".Length).Select();
                // The last suggestion is selected by hand, since Accept did not move to it;
                // rejecting it leaves nothing pending, which sets undoRake, collapses the
                // selection and keeps the text.
                _manager.Reject(doc);
                Assert.True(_manager.undoRake);
                Assert.Equal(doc.ActiveWindow.Selection.Start, doc.ActiveWindow.Selection.End);
                Assert.Equal(text, doc.Content.Text);
            });
        }

        [Fact]
        public void RejectAllAndCloseRake_DropEverySuggestion_AndCollapseTheSelection()
        {
            UiThread.Run(() =>
            {
                var doc = new Document(Wordy);
                _manager.PerformRake(doc);
                _manager.RejectAll(doc);
                Assert.False(_manager.HasPendingSuggestion(doc));
                Assert.Equal(string.Empty, doc.ActiveWindow.Selection.Text);

                // Rejecting every suggestion left Wordy unchanged, so a second rake finds the same
                // four, and CloseRake drops them without touching the text.
                _manager.PerformRake(doc);
                _manager.CloseRake(doc);
                Assert.False(_manager.HasPendingSuggestion(doc));
                Assert.Equal(Wordy, doc.Content.Text);

                // Each document's own selection decides, not that of the document last raked.
                var other = new Document(Wordy);
                _manager.PerformRake(other);
                _manager.PerformRake(doc);
                _manager.RejectAll(doc);
                _manager.RejectAll(other);
                Assert.Equal(string.Empty, other.ActiveWindow.Selection.Text);
            });
        }

        [Fact]
        public void Queries_BuildTheKernelWhenCalledFirst()
        {
            UiThread.Run(() =>
            {
                FieldInfo kernel = typeof(WordRakeManager).GetField("_kernel", BindingFlags.NonPublic | BindingFlags.Static);
                var doc = new Document(Wordy);

                // Clearing the static kernel before each query means the query itself has to build
                // it, and on a document that has not been raked it still reports false.
                kernel.SetValue(null, null);
                Assert.False(_manager.HasPendingSuggestion(doc));
                kernel.SetValue(null, null);
                Assert.False(_manager.IsSuggestionSelected(doc));

                _manager.PerformRake(doc);
                Assert.True(_manager.HasPendingSuggestion(doc));
                Assert.True(_manager.IsSuggestionSelected(doc));
                // Rejecting the selected first suggestion leaves no suggestion under the
                // selection.
                _manager.Reject(doc);
                Assert.False(_manager.IsSuggestionSelected(doc));
            });
        }
    }
}
