// Stand-in for the editing engine's Outlook window (WordRake.Core.Outlook): what the add-in hands
// the Outlook manager, made around a message's inspector.
using Microsoft.Office.Interop.Outlook;
using WordRake.Core.Documents;
using Document = Microsoft.Office.Interop.Word.Document;

namespace WordRake.Core.Outlook
{
    public class InspectorWindow : IOfficeWindow
    {
        private readonly Inspector _inspector;

        public InspectorWindow(Inspector inspector)
        {
            _inspector = inspector;
        }

        public Document Document
        {
            get { return _inspector.WordEditor; }
        }

        public string SelectedText
        {
            get { return Document.ActiveWindow.Selection.Text; }
        }
    }
}
