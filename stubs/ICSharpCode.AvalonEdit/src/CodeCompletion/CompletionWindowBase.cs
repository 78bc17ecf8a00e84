// Stand-in for AvalonEdit's WPF code completion (CompletionWindowBase, InsightWindow, CompletionList,
// ICompletionData; AvalonEdit is not served). WPF does not run under Mono, so these only have to
// compile; the window tracks the stretch of text being completed.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>An entry of a completion list.</summary>
    public interface ICompletionData
    {
        ImageSource Image { get; }

        string Text { get; }

        object Content { get; }

        object Description { get; }

        double Priority { get; }

        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    /// <summary>A pop-up window bound to a stretch of text at the caret.</summary>
    public class CompletionWindowBase : Window
    {
        public CompletionWindowBase(TextArea textArea)
        {
            TextArea = textArea ?? throw new ArgumentNullException(nameof(textArea));
            StartOffset = EndOffset = textArea.Caret.Offset;
        }

        public TextArea TextArea { get; }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        public bool CloseAutomatically { get; set; }

        /// <summary>Whether the window shows above the caret.</summary>
        protected bool IsUp { get; set; }

        protected virtual bool CloseOnFocusLost => true;

        protected virtual void AttachEvents()
        {
        }

        protected virtual void DetachEvents()
        {
        }

        protected virtual void AdjustPosition(ref Rect bounds)
        {
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            DetachEvents();
        }

        /// <summary>Raises the preview event on target and, unless that handled it, the event;
        /// tells whether either was handled.</summary>
        protected static bool RaiseEventPair(UIElement target, RoutedEvent previewEvent, RoutedEvent @event, RoutedEventArgs args)
        {
            args.RoutedEvent = previewEvent;
            target.RaiseEvent(args);
            if (!args.Handled)
            {
                args.RoutedEvent = @event;
                target.RaiseEvent(args);
            }
            return args.Handled;
        }
    }

    /// <summary>A window showing help for the code at the caret.</summary>
    public class InsightWindow : CompletionWindowBase
    {
        public InsightWindow(TextArea textArea)
            : base(textArea)
        {
        }
    }

    /// <summary>The list box of a completion list.</summary>
    public class CompletionListBox : ListBox
    {
    }

    /// <summary>A list of completion entries with a selected one.</summary>
    public class CompletionList : Control
    {
        public List<ICompletionData> CompletionData { get; } = new List<ICompletionData>();

        public ICompletionData SelectedItem { get; set; }

        /// <summary>Whether typing filters the list (else it only selects).</summary>
        public bool IsFiltering { get; set; } = true;

        public CompletionListBox ListBox { get; } = new CompletionListBox();

        public ScrollViewer ScrollViewer => null;

        public event EventHandler InsertionRequested;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>Selects the first entry starting with text (case-insensitive); none for an empty text.</summary>
        public void SelectItem(string text)
        {
            SelectedItem = string.IsNullOrEmpty(text) ? null
                : CompletionData.Find(d => d.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase));
        }

        public void HandleKey(KeyEventArgs e)
        {
        }
    }
}
