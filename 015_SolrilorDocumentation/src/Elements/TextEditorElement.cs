/*
 * Makes the text editor a design-panel element whose XML text can hold variables, filled in
 * outside design mode and when printing. Before the first fill, the template XML is cached in
 * _cachedOrigTxt, and it is written back when design mode returns. This way every fill starts from
 * the template, and saved descriptions keep the placeholders. Zoom follows the Snapping instance
 * through ZoomLevelChanged. Dispose unhooks each handler that the constructor adds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Plots;
using Solrilor.TextEditor;
using Solrilor.Documentation.Design;
using Solrilor.Interfaces;
using Solrilor.Interfaces.Gdi;
using System.Text.RegularExpressions;

using Solrilor.Utils;
using System.Security.Cryptography;

namespace Solrilor.Documentation.Elements
{
	public class TextEditorElement : Solrilor.TextEditor.TextEditor, IControlDrawing
	{
        #region RegularExpression

        public static string OpenTag = "&lt;%";
        public static string EndTag = "%&gt;";
        /// <summary>
        /// Matches built-in tags such as &amp;lt;%page%&amp;gt;, written with the angle brackets
        /// XML-escaped as they appear in the stored text. The name may start with @ and end with $,
        /// and ExplicitCapture keeps only the named group.
        /// </summary>
        public static Regex VariableReplacement = new Regex(String.Concat(OpenTag,
            @"(?<name>[@]?[@a-zA-Z][a-zA-Z_0-9]*[$]?)", EndTag),
            RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
        #endregion

        public const string PageNr = "page";
        public const string TotalPages = "pages";
        public const string Date = "date";

		ElementSelection _selection;
		DesignPanel _designPanel;
        Snapping _snapping;
		/// <summary>
		/// Default digit count for formatting double variables; it matches the description class
		/// default.
		/// </summary>
		int _numberOfDigits = 3;
        /// <summary>
        /// Holds the unfilled template while filled text is shown. Empty or null means the editor
        /// itself holds the template.
        /// </summary>
        string _cachedOrigTxt = "";
        NumberFormattingMode _numberFormatting;
		
		public TextEditorElement(DesignPanel designPanel, Snapping snapping, ElementSelection elementSelection)
		{
			_snapping = snapping;
			_snapping.ZoomLevelChanged += _snapping_ZoomLevelChanged;

			_selection = elementSelection;
			_designPanel = designPanel;
            _designPanel.PaperView.DesignModeChanged += PaperView_DesignModeChanged;
			// Starting zoom is copied from the grid; later changes arrive through
			// _snapping_ZoomLevelChanged.
			this.ZoomFactor = _snapping.ZoomFactor;

            this.Selection.SelectionChanged += TextEditorElement_SelectionChanged;

            this.LineTransformers.Add(new Solrilor.TextEditor.Elements.ColorizeTextStyleDocument());
            this.DocumentContainer = new Solrilor.TextEditor.ReadWriteXmlDocument(this);
		}



        public NumberFormattingMode NumberFormatting
        {
            get { return _numberFormatting; }
            set 
            {
                if (_numberFormatting == value) return;
                _numberFormatting = value;

                this.Refresh();
            }
        }

        public int NumberOfDigits
        {
            get { return _numberOfDigits; }
            set
            {
                if (_numberOfDigits == value) return;
                // Negative counts become 1; 0 is kept.
                if (value < 0)
                    value = 1;

                _numberOfDigits = value;

                this.Refresh();
            }
        }

		void _snapping_ZoomLevelChanged(object sender, EventArgs e)
		{
			this.ZoomFactor = _snapping.ZoomFactor;
		}
        private void PaperView_DesignModeChanged(object sender, EventArgs e)
        {
            // The selection is collapsed first because swapping between template and filled text
            // moves character offsets.
            this.Selection.Length = 0;
            UpdateDocumentVariables();
        }

        #region UpdateDocumentVariables
        public void UpdateDocumentVariables()
        {
            if (_designPanel.PaperView.IsDesign)
            {
                ResetDocumentText();
            }
            else
            {
                RenderDocumentVariables();
            }
            // Flags the paper view for a redraw after the text swap.
            _designPanel.PaperView.NeedsUpdate = true;
        }
        private void RenderDocumentVariables()
        {
            // The template is read only when none is cached, so a second fill replaces variables
            // in the template, not in text that was already filled.
            if (String.IsNullOrEmpty(_cachedOrigTxt))
            {
                String origTxt = this.DocumentContainer.GetXml();
                _cachedOrigTxt = origTxt;
            }
            // Always passes isPrinting true, so the fill runs whatever the design mode.
            String newTxt = RenderDocumentVariable(_cachedOrigTxt, isPrinting: true);

            this.DocumentContainer.SetXml(newTxt);
        }
        private void ResetDocumentText()
        {
            if (!String.IsNullOrEmpty(_cachedOrigTxt))
            {
                this.DocumentContainer.SetXml(_cachedOrigTxt);
                // Clearing the cache makes the next fill read the template again, including edits
                // made in design mode.
                _cachedOrigTxt = null;
            }
        }
        #endregion


        void TextEditorElement_SelectionChanged(object sender, Solrilor.TextEditor.SelectionArgs e)
        {
            _selection.RaiseTextSelectionChanged(this);
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_snapping.ZoomLevelChanged -= _snapping_ZoomLevelChanged;
                _designPanel.PaperView.DesignModeChanged -= PaperView_DesignModeChanged;
                this.Selection.SelectionChanged -= TextEditorElement_SelectionChanged;
			}
			base.Dispose(disposing);
		}

		public TextEditorElementDescription GetPageDescription()
		{
			// While filled text is showing, the cached template is saved instead, so substituted
			// values never get stored.
			TextEditorElementDescription description = new TextEditorElementDescription(String.IsNullOrEmpty(this._cachedOrigTxt)?this.DocumentContainer.GetXml():this._cachedOrigTxt);
            description.NumberFormatting = NumberFormatting;
			description.NumberOfDigits = NumberOfDigits;
			return description;
		}

		public void SetPageDescription(TextEditorElementDescription desc)
		{
            this.DocumentContainer.SetXml(desc.Text);
            NumberFormatting = desc.NumberFormatting;
			NumberOfDigits = desc.NumberOfDigits;

            //Sets the Zoom factor
            this.ZoomFactor = 1;
            // The editor zoom is reset to 1 and then set to the grid's current factor, after the
            // new XML has been loaded.
            this.ZoomFactor = _snapping.ZoomFactor;
		}

        /// <summary>
        /// When printing, values are filled in for this draw, and in design mode the template is
        /// put back afterwards even if drawing throws.
        /// </summary>
        public override void DrawOn(GdiDrawingContext context, RectangleF rect)
        {
            if (context.IsPrinting)
            {
                RenderDocumentVariables();
            }

            try
            {
                base.DrawOn(context, rect);
            }
            finally
            {
                // Outside design mode the filled text stays in place, matching what
                // UpdateDocumentVariables shows.
                if (context.IsPrinting && _designPanel.PaperView.IsDesign)
                {
                    ResetDocumentText();
                }
            }
        }

        private String RenderDocumentVariable(String xmlTxt, Boolean isPrinting)
        {
            // Without extern display elements nothing is replaced, built-in tags included.
            if (_designPanel.ExternDisplayElements == null)
            {
                return xmlTxt;
            }
            if (!(_designPanel.PaperView.IsDesign) || (isPrinting))
            {

                // External variables are delimited by the escaped angle brackets, as they appear
                // in the XML.
                Dictionary<String, VariableWrapper> variables = _designPanel.ExternDisplayElements.GetVariableValues(xmlTxt, "&lt;", "&gt;");
                foreach (String variableName in variables.Keys)
                {
                    VariableWrapper scalarWrapper = variables[variableName];
                    //format the double value
                    if (scalarWrapper.Value is Double)
                    {
                        // Only the wrapper's Value changes, not the dictionary, so enumerating
                        // Keys is not disturbed. Doubles become strings using this element's
                        // format and digit count.
                        variables[variableName].Value = StringUtils.NumberToString((Double)scalarWrapper.Value, this.NumberFormatting, this.NumberOfDigits);
                    }
                }
                xmlTxt = _designPanel.ExternDisplayElements.SetVariableValues(variables, xmlTxt, true, "&lt;", "&gt;");

                // Matches are found in the text before any replacement, so their indices refer to
                // that text and need the running offset below.
                var matches = TextEditorElement.VariableReplacement.Matches(xmlTxt);
                Int32 addedChars = 0;

                foreach (Match m in matches)
                {
                    Group g = m.Groups["name"];
                    var varName = g.Value;
                    String replacement = "";
                    // Names compare case-insensitively. An unknown name falls through with an
                    // empty replacement, so its tag is removed.
                    switch (varName.ToLower())
                    {
                        // Get the current page number in the PaperView.
                        case PageNr:
                            // The page number is read from DesignPanel.CurrentRenderPage at fill
                            // time.
                            replacement = DesignPanel.CurrentRenderPage.ToString();
                            break;
                        // Get the number of pages in the PaperView.
                        case TotalPages:
                            replacement = _designPanel.PaperView.NrOfPages.ToString();
                            break;
                        // Get the current date
                        case Date:
                            // Day, month and year without leading zeros, joined by dots, taken
                            // from the local clock at fill time.
                            replacement = DateTime.Now.Day.ToString() + "." + DateTime.Now.Month.ToString() + "." + DateTime.Now.Year.ToString();
                            break;
                    }
                    // m.Index is shifted left by the characters that earlier replacements removed.
                    xmlTxt = StringHelper.Replace(xmlTxt, replacement, m.Index - addedChars, m.Length);
                    // Shrink per match is the tag length minus the replacement length. For
                    // "&lt;%page%&gt;" (14 chars) replaced by "12", the next matches move left by
                    // 12.
                    addedChars += (m.Length - g.Value.Length) + (g.Length - replacement.Length);
                }

            }

            return xmlTxt;
        }
    }

	/// <summary>
	/// Stored state of a text editor element: the template XML and the number format settings.
	/// GetPageDescription copies them out and SetPageDescription copies them back in.
	/// </summary>
	public class TextEditorElementDescription
	{
		string _text;
        NumberFormattingMode _numberFormatting;
		int _numberOfDigits = 3;

		public TextEditorElementDescription()
		{ }

		public TextEditorElementDescription(string text)
		{
			this.Text = text;
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

        public NumberFormattingMode NumberFormatting
		{
			get { return _numberFormatting; }
			set { _numberFormatting = value; }
		}

		public int NumberOfDigits
		{
			get { return _numberOfDigits; }
			set { _numberOfDigits = value; }
		}
	}
}
