// Stand-in for AvalonEdit's folding (FoldingManager, FoldingSection, NewFolding; AvalonEdit is not
// served). Nothing is drawn over the WPF stand-ins; the manager keeps the foldings it is
// given in step with the document.
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    /// <summary>A folding to be applied: a stretch of text and its title.</summary>
    public class NewFolding : ISegment
    {
        public NewFolding()
        {
        }

        public NewFolding(int start, int end)
        {
            StartOffset = start;
            EndOffset = end;
        }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        public string Name { get; set; }

        public bool DefaultClosed { get; set; }

        public bool IsDefinition { get; set; }

        int ISegment.Offset => StartOffset;

        int ISegment.Length => EndOffset - StartOffset;
    }

    /// <summary>A folding in a document.</summary>
    public sealed class FoldingSection : TextSegment
    {
        public string Title { get; set; }

        public bool IsFolded { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>The foldings of one text area.</summary>
    public class FoldingManager
    {
        private readonly TextSegmentCollection<FoldingSection> _foldings;

        public FoldingManager(TextDocument document)
        {
            _foldings = new TextSegmentCollection<FoldingSection>(document);
        }

        public IEnumerable<FoldingSection> AllFoldings => _foldings;

        /// <summary>Creates the manager of textArea and registers it as its text view's FoldingManager service.</summary>
        public static FoldingManager Install(TextArea textArea)
        {
            var manager = new FoldingManager(textArea.Document);
            textArea.TextView.Services.AddService(typeof(FoldingManager), manager);
            return manager;
        }

        public static void Uninstall(FoldingManager manager)
        {
            manager.Clear();
        }

        public void Clear()
        {
            _foldings.Clear();
        }

        /// <summary>Replaces the foldings by the new ones, keeping the folded state of those at the same place.</summary>
        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            var old = _foldings.ToList();
            _foldings.Clear();
            foreach (var folding in newFoldings)
            {
                var before = old.FirstOrDefault(f => f.StartOffset == folding.StartOffset && f.EndOffset == folding.EndOffset);
                _foldings.Add(new FoldingSection
                {
                    StartOffset = folding.StartOffset,
                    Length = folding.EndOffset - folding.StartOffset,
                    Title = folding.Name,
                    IsFolded = before?.IsFolded ?? folding.DefaultClosed,
                });
            }
        }
    }
}
