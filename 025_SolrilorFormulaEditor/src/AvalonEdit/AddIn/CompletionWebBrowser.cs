/*
 * Provides a code-completion popup that extends AvalonEdit's CompletionWindowBase with a separate
 * TooltipWindow, which shows the selected item's Description as browser content beside the popup.
 * The constructor wires list, caret, mouse-wheel and text-input events through AttachEvents, and
 * the base class calls DetachEvents to undo them. Caret moves narrow the list to the text between
 * StartOffset and the caret, and can reload the items through the ReEvaluateCompletionItems
 * callback. Requesting an insertion closes the window, completes the selected item over the typed
 * range, and raises InsertionCompleted once before dropping all of its subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Forms;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class CompletionWebBrowser : CompletionWindowBase
    {
        /// <summary>
        /// Serves as the popup's whole Content, so its size drives the window height through
        /// SizeToContent.
        /// </summary>
        readonly CompletionList completionList = new CompletionList();
        /// <summary>
        /// Read only by AdjustPosition, which uses it to keep the popup clear of a visible insight
        /// window.
        /// </summary>
        InsightWindowContext _ExternInsightWindow;
          /// <summary>
          /// Becomes null once the tooltip window is closed, either by itself (tooltip_Closed) or
          /// with the popup (OnClosed); every later use checks for null first.
          /// </summary>
          TooltipWindow tooltip = new TooltipWindow();
        /// <summary>
        /// Set when the caret returns to StartOffset without closing the popup; the next caret move
        /// inside the range reloads the items once and then clears it.
        /// </summary>
        bool _doReEvaluationOfCompletionItems;
        #region Constructor + Destructor
        public TextEditor TextEditor
        {
            get { return _textEditor; }
        }

        public TooltipWindow Tooltip
        {
            get { return tooltip; }
        }
        /// <summary>
        /// The height follows the list up to 300 units, and the width stays fixed at 175.
        /// _textEditor must be assigned before AttachEvents so that TextEditor is usable by the
        /// time a handler fires.
        /// </summary>
        public CompletionWebBrowser(TextEditor editor, InsightWindowContext ExternInsightWindow)
            : base(editor.TextArea)
        {
            CloseAutomatically = true;
            SizeToContent = SizeToContent.Height;
            MaxHeight = 300;
            Width = 175;
            Content = completionList;
            MinHeight = 15;
            MinWidth = 30;
            _textEditor = editor;
            tooltip.Closed += tooltip_Closed;
            _ExternInsightWindow = ExternInsightWindow;
            AttachEvents();
        }

        /// <summary>
        /// Handles a tooltip closed on its own: unsubscribing and nulling the field makes
        /// SelectionChanged skip it, lets CloseOnFocusLost return true, and keeps OnClosed from
        /// closing it a second time.
        /// </summary>
        void tooltip_Closed(object sender, EventArgs e)
        {
            tooltip.Closed -= tooltip_Closed;
            tooltip = null;
        }

        /// <summary>
        /// Each selection change reloads the tooltip from the item's Description, or hides it when
        /// the item has none.
        /// </summary>
        void completionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ICompletionData item = this.completionList.SelectedItem;
            if (item == null || tooltip == null) return;
            object description = item.Description;

           if (description != null)
                {
                    tooltip.BrowserContent = description.ToString();
                    tooltip.WindowStartupLocation = WindowStartupLocation.Manual;

                    // Despite its name, this is the x position that places the tooltip on the left
                    // of the popup, with a 5-unit gap.
                    double leftPositionToRight = this.Left - tooltip.Width - 5;

                    // This is the x position just past the popup's right edge. For example, with
                    // Left 100, Width 175 and a 300-wide tooltip, this gives 280 while the other
                    // option gives -205.
                    double leftPositionToLeft = this.Left + this.Width+5;

                    // The widths of all screens are summed, so the monitors are treated as one
                    // horizontal strip measured from zero.
                    double screenWidth = 0;
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        screenWidth += screen.Bounds.Width;
                    }

                    // The right-hand placement is preferred. In the example, 280 + 300 = 580 fits
                    // within a 1920-wide strip, so the tooltip goes to the right; otherwise it
                    // falls back to the left.
                    if ((screenWidth>(leftPositionToLeft + tooltip.Width)))
                        tooltip.Left = leftPositionToLeft;
                    else
                        tooltip.Left = leftPositionToRight;

                    tooltip.Top = this.Top;
                    tooltip.Show();
                }
                else
                    tooltip.Hide();
        }

        /// <summary>
        /// The popup is closed before Complete runs. The replaced range is StartOffset up to
        /// EndOffset, wrapped in an AnchorSegment so that it follows any edits.
        /// </summary>
        void completionList_InsertionRequested(object sender, EventArgs e)
        {
            Close();
            ICompletionData item = this.completionList.SelectedItem;
            if (item != null)
            {
                item.Complete(
                    this.TextArea,
                    new AnchorSegment(this.TextArea.Document, this.StartOffset, this.EndOffset - this.StartOffset), e);
            }

            // Ein Workaround um das interne InsigthWindow zu schließen.
            if (InsertionCompleted != null)
            {
                InsertionCompleted(this, EventArgs.Empty);
            }
            // Dieses delagate löschen
            // Ansonsten werden die Methoden, weiter benutzt. Das führt dazu,
            // dass der EndEditCommit zweimal aufgerufen wird.
            // Beim 1. Aufruf wird wiederum das InsigthWindow geöffnet, was danach nicht mehr deaktiviert werden kann.

            if (InsertionCompleted != null)
            {
                // The loop walks a snapshot of the invocation list, so removing handlers inside it
                // is allowed; afterwards the event has no subscribers left.
                Delegate[] ar = InsertionCompleted.GetInvocationList();
                foreach (EventHandler<EventArgs> handler in ar)
                {
                    InsertionCompleted -= handler;
                }
            }
        }

        /// <summary>
        /// Is raised after an insertion was completed.
        /// </summary>
        public event EventHandler<EventArgs> InsertionCompleted;
        #region Close on focus lost
        /// <summary>
        /// The base class asks this property when focus leaves. The popup stays open only while the
        /// tooltip window exists and is active, so clicking into the tooltip does not close the
        /// completion.
        /// </summary>
        protected override bool CloseOnFocusLost
        {
            get
            {
                if (this.tooltip == null || !this.tooltip.IsActive)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Runs on every caret move and keeps the list in step with the text typed since
        /// StartOffset.
        /// </summary>
        private void CaretPositionChanged(object sender, EventArgs e)
        {

            int offset = this.TextArea.Caret.Offset;
            // With the caret back at the start, either the popup closes (both flags are set) or
            // the filter is reset to empty and a reload is queued.
            if (offset == this.StartOffset)
            {
                if (CloseAutomatically && CloseWhenCaretAtBeginning)
                {
                    Close();
                }
                else
                {
                    this._doReEvaluationOfCompletionItems = true;
                    this.completionList.SelectItem(string.Empty);

                }
                return;
            }
            // Leaving the range on either side closes the popup only when CloseAutomatically is
            // true; otherwise nothing is filtered.
            if (offset < this.StartOffset || offset > this.EndOffset)
            {
                if (CloseAutomatically)
                {
                    Close();
                }
            }
            else
            {
                if (this._doReEvaluationOfCompletionItems)
                {
                    this._doReEvaluationOfCompletionItems = false;

                    if (this._ReEvaluateCompletionItems != null)
                    {
                        // Passes false as the callback's second argument. A null result keeps the
                        // current items.
                        var completionData = this._ReEvaluateCompletionItems(this.TextEditor, false);
                        if (completionData != null)
                        {
                            // Dispatcher processing is suspended so that nothing runs between
                            // clearing the list and refilling it.
                            using (Dispatcher.DisableProcessing())
                            {
                                this.completionList.CompletionData.Clear();
                                this.completionList.CompletionData.AddRange(completionData);
                            }
                        }
                    }
                }

                TextDocument document = this.TextArea.Document;
                if (document != null)
                {
                    // The filter is the text from StartOffset to the caret. For example, with
                    // StartOffset 10 and the caret at 13, the three characters at offsets 10 to 12
                    // select the best match.
                    this.completionList.SelectItem(document.GetText(this.StartOffset, offset - this.StartOffset));
                }
            }
        }

        /// <summary>
        /// Gets the completion list used in this completion window.
        /// </summary>
        public CompletionList CompletionList { get { return this.completionList; } }


        #endregion
        #region AttachEvents + DetachEvents
        /// <summary>
        /// When the insight window is visible and the popup opens below the caret (IsUp is false),
        /// the bounds shift down by its height plus 5, so the two do not overlap.
        /// </summary>
        protected override void AdjustPosition(ref Rect bounds)
        {

            if (_ExternInsightWindow.Context != null)
            {
                if ((_ExternInsightWindow.Context.IsVisible) && (!this.IsUp))
                {
                    bounds.Offset(0, (_ExternInsightWindow.Context.ActualHeight) + 5);
                }
            }
        }

        void AttachEvents()
        {
            this.completionList.InsertionRequested += new EventHandler(completionList_InsertionRequested);
            this.completionList.SelectionChanged += completionList_SelectionChanged;

            this.TextArea.Caret.PositionChanged += this.CaretPositionChanged;
            this.TextArea.MouseWheel += this.textArea_MouseWheel;
            this.TextArea.PreviewTextInput += this.textArea_PreviewTextInput;
        }

        protected override void DetachEvents()
        {


            // Removing a newly created delegate still works, because delegates compare equal when
            // their target and method match.
            this.completionList.InsertionRequested -= new EventHandler(completionList_InsertionRequested);

            this.completionList.SelectionChanged -= completionList_SelectionChanged;
            this.TextArea.Caret.PositionChanged -= this.CaretPositionChanged;
            this.TextArea.MouseWheel -= this.textArea_MouseWheel;
            this.TextArea.PreviewTextInput -= this.textArea_PreviewTextInput;

            base.DetachEvents();
        }
        #endregion
        /// <summary>
        /// Closes the tooltip together with the popup, since it is a separate window that would
        /// otherwise stay open.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.tooltip != null)
            {

                this.tooltip.Close();
                this.tooltip = null;
            }

        }

        public bool CloseAutomatically { get; set; }

        /// <summary>
        /// When this property is set to true, the window will close if the caret moves to the beginning of the allowed range.
        /// This property only has an effect if <seealso cref="CloseAutomatically"/> is also set to true.
        /// </summary>
        public bool CloseWhenCaretAtBeginning { get; set; }

        /// <summary>
        /// Receives the editor and a flag. It is called only from CaretPositionChanged, after the
        /// caret has returned to StartOffset.
        /// </summary>
        public Func<TextEditor, bool, IEnumerable<ICompletionData>> ReEvaluateCompletionItems
        {
            get { return this._ReEvaluateCompletionItems; }
            set { this._ReEvaluateCompletionItems = value; }
        }
        Func<TextEditor, bool, IEnumerable<ICompletionData>> _ReEvaluateCompletionItems;
        TextEditor _textEditor;

        //
        // Zusammenfassung:
        //     Reacts to keyDown events.
        //
        // Parameter:
        //   e:
        //     The System.Windows.Input.KeyEventArgs instance containing the event data.
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Keys the base class leaves unhandled go to the list, which handles navigation and
            // insertion keys.
            base.OnKeyDown(e);
            if (!e.Handled)
            {
                this.completionList.HandleKey(e);
            }
        }

        private void textArea_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text typed in the editor is re-raised as a preview/bubble pair on this window, and
            // the editor's event is marked handled when the window handled it.
            e.Handled = RaiseEventPair(this, PreviewTextInputEvent, TextInputEvent,
                                       new TextCompositionEventArgs(e.Device, e.TextComposition));
        }

        private void textArea_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = RaiseEventPair(GetScrollEventTarget(), PreviewMouseWheelEvent, MouseWheelEvent,
                                       new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta));
        }

        /// <summary>
        /// The mouse wheel scrolls the list's ScrollViewer when one exists, otherwise the ListBox,
        /// otherwise the list itself.
        /// </summary>
        private UIElement GetScrollEventTarget()
        {
            if (this.completionList == null)
                return this;
            return this.completionList.ScrollViewer ?? (this.completionList.ListBox ?? (UIElement)this.completionList);
        }
    }
}
