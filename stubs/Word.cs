// Stand-in for the Word object model (Microsoft.Office.Interop.Word), which needs Word itself to
// run. A document is a plain string with one window and one selection; only the members that the
// library, its example and its tests call are here.
using System;

namespace Microsoft.Office.Interop.Word
{
    public enum WdProtectionType
    {
        wdNoProtection,
        wdAllowOnlyReading
    }

    /// <summary>
    /// A document over a text, with its own application and window.
    /// </summary>
    public class Document
    {
        internal string _text;

        public Document(string text)
        {
            _text = text;
            ActiveWindow = new Window(this);
            Application = new Application(this);
        }

        public Window ActiveWindow { get; private set; }

        public Application Application { get; private set; }

        /// <summary>
        /// The whole text as it is now.
        /// </summary>
        public Range Content
        {
            get { return new Range(this, 0, _text.Length); }
        }

        public WdProtectionType ProtectionType { get; private set; }

        public void Protect(WdProtectionType type)
        {
            ProtectionType = type;
        }

        public void Unprotect()
        {
            ProtectionType = WdProtectionType.wdNoProtection;
        }

        public Range Range(int start, int end)
        {
            return new Range(this, start, end);
        }
    }

    public class Application
    {
        private readonly Document _document;

        internal Application(Document document)
        {
            _document = document;
            UserName = string.Empty;
            UserInitials = string.Empty;
        }

        public string UserName { get; set; }

        public string UserInitials { get; set; }

        public Selection Selection
        {
            get { return _document.ActiveWindow.Selection; }
        }
    }

    public class Window
    {
        internal Window(Document document)
        {
            Selection = new Selection(document);
        }

        public Selection Selection { get; private set; }
    }

    /// <summary>
    /// A span of the document's text; setting its text replaces that span.
    /// </summary>
    public class Range
    {
        private readonly Document _document;
        private readonly int _start;
        private int _end;

        internal Range(Document document, int start, int end)
        {
            _document = document;
            _start = start;
            _end = end;
        }

        public Application Application
        {
            get { return _document.Application; }
        }

        public string Text
        {
            get { return _document._text.Substring(_start, _end - _start); }
            set
            {
                // As in Word, a protected document refuses edits.
                if (_document.ProtectionType != WdProtectionType.wdNoProtection)
                {
                    throw new InvalidOperationException("The document is protected.");
                }
                _document._text = _document._text.Remove(_start, _end - _start).Insert(_start, value);
                _end = _start + value.Length;
            }
        }

        public void Select()
        {
            _document.ActiveWindow.Selection.Start = _start;
            _document.ActiveWindow.Selection.End = _end;
        }
    }

    /// <summary>
    /// The window's selection: empty text when it is collapsed to a caret.
    /// </summary>
    public class Selection
    {
        private readonly Document _document;

        internal Selection(Document document)
        {
            _document = document;
        }

        public int Start { get; internal set; }

        public int End { get; internal set; }

        public string Text
        {
            get { return _document._text.Substring(Start, End - Start); }
        }

        /// <summary>
        /// With no arguments, as here, collapses the selection to its end.
        /// </summary>
        public void Move()
        {
            Start = End;
        }
    }
}
