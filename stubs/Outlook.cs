// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook), which needs Outlook
// itself to run: an inspector, the window of one message, around the Word document that edits it.
namespace Microsoft.Office.Interop.Outlook
{
    public class Inspector
    {
        public Inspector(Word.Document wordEditor)
        {
            WordEditor = wordEditor;
        }

        /// <summary>
        /// Typed dynamic, as an embedded interop type's object is.
        /// </summary>
        public dynamic WordEditor { get; private set; }
    }
}
