/*
 * Draws a left margin, derived from LineNumberMargin, that shows breakpoint icons and a
 * current-execution-line icon for a SingleFormelEditor. Breakpoints live in a private list, with
 * each one created from a TextAnchor at the start of its line. SetBreakpoint and RemoveBreakpoint
 * change that list, trigger a redraw and raise BreakpointChanged, while SetDebugMarker only moves
 * the current-line icon. OnRender draws an icon for each visible breakpoint and for the marker
 * line. The background is bound to the editor's DebugMarkerBackground property.
 */
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;
using Solrilor.Utils;
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Windows.Input;
using System.Windows.Controls;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class DebugMargin : LineNumberMargin
    {
        Typeface _typeface;
        double _emSize;
        SingleFormelEditor _editor = null;
        /// <summary>
        /// -1 means no marker; since document line numbers start at 1, it never matches a visual
        /// line.
        /// </summary>
        int _debugMarkerLineNr = -1;

        
        List<Breakpoint> _breakpointList = new List<Breakpoint>();
      

        /// <summary>
        /// Registered with TextEditor as the owner type and defaulting to a translucent light grey
        /// (alpha 70). The change callback copies the new brush onto the first DebugMargin in the
        /// editor's left margins.
        /// </summary>
        public static readonly DependencyProperty DebugMarkerBackgroundProperty =
            DependencyProperty.Register("DebugMarkerBackground", typeof(Brush), typeof(TextEditor), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(70, 220, 220, 220)), OnDebugMarkerBackgroundChanged));

        public Brush DebugMarkerBackground
        {
            get { return (Brush)GetValue(DebugMarkerBackgroundProperty); }
            set { SetValue(DebugMarkerBackgroundProperty, value); }
        }

        public int DebugMarkerLineNr
        {
            get { return _debugMarkerLineNr; }
        }

     

        public event EventHandler<EventArgs> BreakpointChanged;
        
        /// <summary>
        /// Each call wraps the live list in a new read-only view, so callers see later changes but
        /// cannot modify it.
        /// </summary>
        public ReadOnlyCollection<Breakpoint> BreakpointList
        {
            get { return new ReadOnlyCollection<Breakpoint>(_breakpointList); }
        }
        void RaiseBreakpointChangedEvent()
        {
            if (BreakpointChanged != null)
            {
                BreakpointChanged(this, EventArgs.Empty);
            }          
        }
        
     
        /// <summary>
        /// The margin's Background is bound to DebugMarkerBackground on the editor's inner Editor
        /// object.
        /// </summary>
        public DebugMargin(SingleFormelEditor editor)
        {
            var tBind = new Binding("DebugMarkerBackground") { Source = editor.Editor};
            _editor = editor;
            SetBinding(BackgroundProperty, tBind);
        }

        /// <summary>
        /// Handles the DebugMarkerBackgroundProperty changed callback.  Sets the marker backgound brush.
        /// </summary>
        static void OnDebugMarkerBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            // Finds the margin by type, so only the first DebugMargin attached to the text area is
            // updated.
            var debugMargin = textEditor.TextArea.LeftMargins.FirstOrDefault(margin => margin is DebugMargin) as DebugMargin;
            if (debugMargin != null)
            {
                debugMargin.SetValue(BackgroundProperty, e.NewValue);
            }
        }
        /// <summary>
        /// The margin is as wide as the string "--" in its current font and size, and it reports
        /// zero height so that layout supplies the height.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _typeface = this.CreateTypeface();
            _emSize = (double)GetValue(TextBlock.FontSizeProperty);

            FormattedText formattedText = TextFormatterFactory.CreateFormattedText(
                this,
                new string('-', 2),
                _typeface,_emSize,
                (Brush)GetValue(Control.ForegroundProperty));
            return new Size(formattedText.Width, 0);
        }

        

        /// <summary>
        /// Draws nothing until the text view's visual lines are valid. Each icon loop swallows its
        /// own exceptions, so a failure in the breakpoint loop still lets the current-line icon
        /// draw.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            
            TextView textView = TextView;
            Size renderSize = RenderSize;
            if (textView != null && textView.VisualLinesValid)
            {
                try
                {
                    foreach (Breakpoint item in BreakpointList)
                    {
                        
                        // GetVisualLine returns null for lines that are not currently built, so
                        // breakpoints scrolled out of view are skipped.
                        VisualLine line = textView.GetVisualLine(item.LineNr);
                        
                        if (line != null)
                        {
                            
                            var bitmap = ImageHelper.ToWpfBitmap(FormulaEditor.Breakpoint);
                            // The icon is right-aligned in the margin. Subtracting VerticalOffset
                            // turns document coordinates into margin coordinates; for example,
                            // VisualTop 320 with offset 300 draws at y 20.
                            var debugMarkerRect = new Rect(renderSize.Width - bitmap.Width, line.VisualTop - textView.VerticalOffset, 16, 16);
                            drawingContext.DrawImage(bitmap, debugMarkerRect);
                        }
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                                       

                    Brush foreground = (Brush)GetValue(Control.ForegroundProperty);
                    foreach (VisualLine line in textView.VisualLines)
                    {
                        int lineNumber = line.FirstDocumentLine.LineNumber;

                        // Compared against the first document line of each visual line, so a
                        // marker on a line folded into another visual line gets no icon.
                        if (lineNumber == _debugMarkerLineNr)
                        {
                            var bitmap = ImageHelper.ToWpfBitmap(FormulaEditor.CurrentLine);
                            var debugMarkerRect = new Rect(renderSize.Width - bitmap.Width, line.VisualTop - textView.VerticalOffset, 16, 16);
                            drawingContext.DrawImage(bitmap, debugMarkerRect);
                        }
                    }
                }
                catch (Exception)
                {
                }
                Brush bgColor = (Brush)GetValue(Control.BackgroundProperty);
               drawingContext.DrawRectangle(bgColor, new Pen(bgColor, 2), new Rect(0, 0, renderSize.Width, renderSize.Height));

            }
        }

        /// <summary>
        /// Any number that matches no visible line, such as -1, effectively hides the marker.
        /// </summary>
        public void SetDebugMarker(int lineNr)
        {
            _debugMarkerLineNr = lineNr;
            InvalidateVisual();
        }

        public bool IsBreakpointSet(int lineNr)
        {
            // A linear search by line number, so its cost grows with the number of breakpoints.
            Breakpoint item = _breakpointList.Find((Breakpoint item2) => { return item2.LineNr == lineNr; });
            if(item == null)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Setting a breakpoint twice on the same line is ignored, so no duplicate entry or event
        /// is created.
        /// </summary>
        public void SetBreakpoint(int lineNr)
        {
            if (!IsBreakpointSet(lineNr))
            {
                TextEditor editor = _editor.Editor;
                // Anchored at the line's start offset, so the stored position moves with edits
                // made above it.
                TextAnchor anchor = editor.Document.CreateAnchor(editor.Document.GetOffset(lineNr, 0));
                _breakpointList.Add(new Breakpoint(_editor,this, anchor));
                InvalidateVisual();
                RaiseBreakpointChangedEvent();
            }
        }
        /// <summary>
        /// Redraws and raises BreakpointChanged even when the given breakpoint was not in the list.
        /// </summary>
        public void RemoveBreakpoint(Breakpoint breakpoint)
        {
            _breakpointList.Remove(breakpoint);

            InvalidateVisual();
            RaiseBreakpointChangedEvent();
        }
        public void RemoveBreakpoint(int lineNr)
        {
            if (IsBreakpointSet(lineNr))
            {
                Breakpoint item = _breakpointList.Find((Breakpoint item2) => { return item2.LineNr == lineNr; });
                RemoveBreakpoint(item);
             
            }
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The event is marked handled before base runs, so handling later in the chain that
            // checks Handled is skipped.
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }
    }
}
