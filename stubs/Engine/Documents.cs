// Stand-in for the editing engine's rake (WordRake.Core, WordRake.Core.Addin and
// WordRake.Core.Documents): it splits the selection into sentences, finds wordy phrases from a
// short list of its own, and keeps each as a pending suggestion at its place in the document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;
using WordRake.Core.Addin;
using WordRake.Engine;

namespace WordRake.Core
{
    public class RakeResult
    {
        internal RakeResult(int sentencesRaked, int suggestionsMade)
        {
            SentencesRaked = sentencesRaked;
            SuggestionsMade = suggestionsMade;
        }

        public int SentencesRaked { get; private set; }

        public int SuggestionsMade { get; private set; }
    }
}

namespace WordRake.Core.Addin
{
    /// <summary>
    /// The add-in's name and version, which the engine writes to its log.
    /// </summary>
    public interface IVersionInfo
    {
        string AddinAssemblyName { get; }

        string AddinVersion { get; }
    }
}

namespace WordRake.Core.Documents
{
    public interface IOfficeWindow
    {
        Document Document { get; }

        string SelectedText { get; }
    }

    public interface IRakeService
    {
        bool HasPendingSuggestions { get; }

        bool IsSuggestionSelected { get; }

        IRakeOperation Rake();

        void Accept();

        void Reject();

        void GoToNext();

        void RejectAll();
    }

    public interface IRakeOperation : IDisposable
    {
        int TotalOperations { get; }

        int OperationsCompleted { get; }

        RakeResult Result { get; }

        bool Advance();
    }

    /// <summary>
    /// The rake state of one document, the same for every lookup of that document.
    /// </summary>
    internal class RakeService : IRakeService
    {
        private static readonly ConditionalWeakTable<Document, RakeService> _services = new ConditionalWeakTable<Document, RakeService>();

        internal readonly Document _document;
        internal readonly List<Suggestion> _pending = new List<Suggestion>();
        internal IVersionInfo _versionInfo;

        private RakeService(Document document)
        {
            _document = document;
        }

        internal static RakeService For(Document document, IVersionInfo versionInfo)
        {
            RakeService service = _services.GetValue(document, d => new RakeService(d));
            service._versionInfo = versionInfo;
            return service;
        }

        public bool HasPendingSuggestions
        {
            get { return _pending.Count > 0; }
        }

        public bool IsSuggestionSelected
        {
            get { return Selected() != null; }
        }

        /// <summary>
        /// Starts a new rake of the current selection; suggestions of an earlier rake are dropped.
        /// </summary>
        public IRakeOperation Rake()
        {
            _pending.Clear();
            return new RakeOperation(this);
        }

        /// <summary>
        /// Replaces the selected suggestion's text, moves the suggestions after it with the text,
        /// and leaves the caret after the replacement.
        /// </summary>
        public void Accept()
        {
            Suggestion suggestion = Selected();
            if (suggestion == null)
            {
                return;
            }
            _document.Range(suggestion.Start, suggestion.End).Text = suggestion.Replacement;
            _pending.Remove(suggestion);
            int shift = suggestion.Replacement.Length - (suggestion.End - suggestion.Start);
            foreach (Suggestion later in _pending.Where(s => s.Start >= suggestion.End))
            {
                later.Start += shift;
                later.End += shift;
            }
            int caret = suggestion.Start + suggestion.Replacement.Length;
            _document.Range(caret, caret).Select();
        }

        public void Reject()
        {
            _pending.Remove(Selected());
        }

        public void GoToNext()
        {
            Suggestion next = _pending.Find(s => s.Start >= _document.ActiveWindow.Selection.Start);
            if (next != null)
            {
                _document.Range(next.Start, next.End).Select();
            }
        }

        public void RejectAll()
        {
            _pending.Clear();
        }

        private Suggestion Selected()
        {
            Selection selection = _document.ActiveWindow.Selection;
            return _pending.Find(s => s.Start == selection.Start && s.End == selection.End);
        }
    }

    internal class Suggestion
    {
        internal int Start;
        internal int End;
        internal string Replacement;
    }

    /// <summary>
    /// One rake of a selection: each Advance rakes one sentence.
    /// </summary>
    internal class RakeOperation : IRakeOperation
    {
        private static readonly Regex _sentence = new Regex(@"[^.!?]*\w[^.!?]*[.!?]*");

        private static readonly Dictionary<string, string> _phrases = new Dictionary<string, string>
        {
            { "in order to", "to" },
            { "due to the fact that", "because" },
            { "in spite of the fact that", "although" },
            { "at this point in time", "now" },
            { "very ", "" },
        };

        private static readonly Regex _wordy = new Regex(@"\b(?:" + string.Join("|", _phrases.Keys.Select(Regex.Escape)) + @")\b", RegexOptions.IgnoreCase);

        private readonly RakeService _service;
        private readonly int _offset;
        private readonly List<Match> _sentences;
        private int _suggestionsMade;

        internal RakeOperation(RakeService service)
        {
            _service = service;
            Selection selection = service._document.ActiveWindow.Selection;
            _offset = selection.Start;
            _sentences = _sentence.Matches(selection.Text).Cast<Match>().ToList();
        }

        public int TotalOperations
        {
            get { return _sentences.Count; }
        }

        public int OperationsCompleted { get; private set; }

        public RakeResult Result
        {
            get { return new RakeResult(OperationsCompleted, _suggestionsMade); }
        }

        /// <summary>
        /// Rakes the next sentence and returns whether sentences remain; after the last one the
        /// first suggestion is selected and the rake is logged.
        /// </summary>
        public bool Advance()
        {
            if (OperationsCompleted < _sentences.Count)
            {
                Match sentence = _sentences[OperationsCompleted];
                foreach (Match wordy in _wordy.Matches(sentence.Value))
                {
                    string replacement = _phrases[wordy.Value.ToLowerInvariant()];
                    if (replacement.Length > 0 && char.IsUpper(wordy.Value[0]))
                    {
                        replacement = char.ToUpperInvariant(replacement[0]) + replacement.Substring(1);
                    }
                    int start = _offset + sentence.Index + wordy.Index;
                    _service._pending.Add(new Suggestion { Start = start, End = start + wordy.Length, Replacement = replacement });
                    _suggestionsMade++;
                }
                OperationsCompleted++;
                if (OperationsCompleted == _sentences.Count)
                {
                    _service.GoToNext();
                    Logging.Write(_service._versionInfo.AddinAssemblyName + " " + _service._versionInfo.AddinVersion + ": "
                        + OperationsCompleted + " sentences raked, " + _suggestionsMade + " suggestions made");
                }
            }
            return OperationsCompleted < _sentences.Count;
        }

        public void Dispose()
        {
        }
    }
}
