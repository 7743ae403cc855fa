using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Xunit;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Telbeno.Zalsatia.WordRake.Tests
{
    /// <summary>
    /// The progress dialog that a rake runs in: its Cancel button, its bar and a failing rake.
    /// </summary>
    public class ProgressTests
    {
        public ProgressTests()
        {
            Preferences.Current.ShowWordRakeMessageBox = false;
        }

        [Fact]
        public void Cancel_StopsTheRakeBeforeItsLastStep()
        {
            UiThread.Run(() =>
            {
                var doc = new Document(string.Concat(Enumerable.Repeat("It is very late. ", 50)));
                ProgressForm dialog = null;
                // Queued before the rake, so it runs first once the dialog shows; the click is
                // posted, and arrives while the rake pumps messages after its first step.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                {
                    dialog = System.Windows.Forms.Application.OpenForms.OfType<ProgressForm>().Single();
                    dialog.BeginInvoke((Action)(() => dialog.Controls.OfType<Button>().Single().PerformClick()));
                }));

                Assert.True(WordRakeManager.Current.PerformRake(doc));
                Assert.False(WordRakeManager.Current.IsSuggestionSelected(doc));
                Assert.False(dialog.Controls.OfType<Button>().Single().Enabled);
                Assert.InRange(dialog.Controls.OfType<System.Windows.Forms.ProgressBar>().Single().Value, 1, 99);
            });
        }

        [Fact]
        public void PerformRake_OfASelectionWithNoSentence_LogsTheFailureAndReturnsFalse()
        {
            UiThread.Run(() =>
            {
                string log = Path.Combine(Path.GetTempPath(), "ZALSATIAAddIn.log");
                long before = File.Exists(log) ? new FileInfo(log).Length : 0;
                var doc = new Document("Hello.   ");
                doc.Range(6, 9).Select();

                Assert.False(WordRakeManager.Current.PerformRake(doc));
                string written = Encoding.UTF8.GetString(File.ReadAllBytes(log).Skip((int)before).ToArray());
                Assert.Contains(typeof(DivideByZeroException).FullName, written);
            });
        }
    }
}
