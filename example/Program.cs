/*
 * Rakes the text of the one file named on the command line twice: first as an editable Word
 * document through WordRakeManager, then as a read-only copy wrapped in an Outlook inspector
 * through WordRakeOutlookManager. Each pass prints what PerformRake returns and the selected text,
 * calls AcceptGotoNext then RejectGotoNext, and prints the document's final text.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.WordRake;
using WordRake.Core.Outlook;

namespace Telbeno.Zalsatia.Example
{
    /// <summary>
    /// Plays the add-in: rakes a text file as a Word document, then as a read-only Outlook message,
    /// and reviews the suggestions through the managers.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // The exit code is 2 for a wrong argument count and 0 after both passes. A missing
            // file makes ReadAllText throw out of Main uncaught.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WordRakeExample <text file>");
                return 2;
            }
            string text = File.ReadAllText(args[0]);

            var doc = new Document(text);
            WordRakeManager word = WordRakeManager.Current;
            word.InitWordRake();
            Console.WriteLine("Word: suggestions pending: " + word.PerformRake(doc));
            Console.WriteLine("Selected: \"" + doc.ActiveWindow.Selection.Text + "\"");
            // With the stub's phrase list, accepting "in order to" writes "to", and later
            // suggestions shift by 2 - 11 = -9 characters.
            word.AcceptGotoNext(doc);
            Console.WriteLine("Accepted it; now selected: \"" + doc.ActiveWindow.Selection.Text + "\"");
            word.RejectGotoNext(doc);
            Console.WriteLine("Rejected it.");
            Console.WriteLine(doc.Content.Text);

            var message = new Document(text);
            // The Word stub's Range.Text setter throws InvalidOperationException on a protected
            // document, so no replacement can be written into this message.
            message.Protect(WdProtectionType.wdAllowOnlyReading);
            var inspector = new Inspector(message);
            WordRakeOutlookManager outlook = WordRakeOutlookManager.Current;
            Console.WriteLine("Outlook: suggestions pending: " + outlook.PerformRake(new InspectorWindow(inspector)));
            Console.WriteLine("Selected: \"" + message.ActiveWindow.Selection.Text + "\"");
            outlook.AcceptGotoNext();
            Console.WriteLine("Accepted it; now selected: \"" + message.ActiveWindow.Selection.Text + "\"");
            outlook.RejectGotoNext();
            Console.WriteLine("Rejected it.");
            Console.WriteLine(message.Content.Text);
            return 0;
        }
    }
}
