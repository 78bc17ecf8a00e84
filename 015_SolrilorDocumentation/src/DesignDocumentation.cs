/*
 * Hosts the paper design surface together with a toolbar for page count, text formatting, zoom,
 * page orientation, design or preview mode, undo/redo and printing. The constructor takes the
 * shared ElementSelection, Snapping and ElementInfoContainer from PaperView.ServiceLocator and
 * subscribes to their events and to the view's events, and those handlers keep the toolbar in step
 * with the view. Layouts go out through GetPaperViewDescription, which gathers printer settings
 * and one description per page, and SaveLayout and GetXmlLayout serialize that to XML. LoadLayout
 * and SetXmlLayout deserialize it and hand it to SetPaperViewDescription, which applies it while
 * layout and the command stack are suspended. Dispose detaches every handler the constructor
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Solrilor.Controls;
using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Utils;
using Solrilor.Utils.Services;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Documentation
{
  [Guid("B5CD7F8A-F7B7-4C96-8BE6-2CD92665B411")]
  public partial class DesignDocumentation : UserControl
  {
    /// <summary>
    /// Wires the designer controls to each other, attaches the handlers and fills the toolbar from
    /// the view's current state. InitializeComponent must run first because every later step uses
    /// the controls it creates.
    /// </summary>
    public DesignDocumentation()
    {
      InitializeComponent();

      // The properties expander is registered as the split container's first expander panel, and
      // the element selection panel gets the view it should read from.
      splitContainerExpander1.ExpanderPanel1 = propertiesExpander;
      designElementSelection1.PaperView = paperView1;

      paperView1.DesignModeChanged += DesignPanel_DesignModeChanged;

      InitializeButtons();
      InitializeTextOptions();

      // The service locator supplies the shared selection, snapping and info container objects.
      // _selection is told about this control so it can refer back to it.
      _serviceLocator = PaperView.ServiceLocator;

      _selection = (ElementSelection)_serviceLocator.GetService(typeof(ElementSelection));
      _selection.DesignDocumentation = this;
      _selection.TextSelectionChanged += _selection_TextSelectionChanged;
      _selection.ActivePaperChanged += _selection_ActivePaperChanged;
      _selection.ActiveElementChanged += _selection_ActiveElementChanged;

      _snapping = (Snapping)_serviceLocator.GetService(typeof(Snapping));
      _snapping.ZoomLevelChanged += _snapping_ZoomLevelChanged;

      _infoContainer = (ElementInfoContainer)_serviceLocator.GetService(typeof(ElementInfoContainer));

      PaperView.NumberOfPagesChanged += PaperView_NumberOfPagesChanged;
      PaperView.ViewChanged += PaperView_ViewChanged;
      PaperView.AfterScrolling += PaperView_AfterScrolling;

      // Font options start disabled and are enabled only once a text element becomes active, in
      // UpdateFontOptions.
      InitializeCheckboxes();

      // The trackbar only accepts values from 10 to 100, as set in the designer, so a zoom level
      // outside that range makes this assignment throw. A changed value runs tbZoom_ValueChanged,
      // which rounds it and updates the label.
      tbZoom.Value = (int) _snapping.ZoomLevel;

      // Undo and redo are taken straight from the command stack here. Later changes come through
      // CanUndoRedoChanged, which calls SetUndoRedo and so also applies the design mode.
      tsbUndo.Enabled = PaperView.CommandStack.CanUndo;
      tsbRedo.Enabled = PaperView.CommandStack.CanRedo;
      PaperView.CommandStack.CanUndoRedoChanged += CommandStack_CanUndoRedoChanged;

      // Fills the page count box, the "/ n" label and the current page box.
      UpdateNrOfPages();
    }

    /// <summary>
    /// Exposes the hosted view. Most members reach the view through this property rather than
    /// through paperView1.
    /// </summary>
    public PaperView PaperView
    {
      get { return paperView1; }
    }

    public DesignElementSelection DesignElementSelection
    {
      get { return designElementSelection1; }
    }

    /// <summary>
    /// The setter updates the two mode checkboxes before it changes the view. When the view raises
    /// DesignModeChanged, InitializeButtons then enables or disables the page and undo buttons.
    /// </summary>
    public bool IsDesignMode
    {
      get { return paperView1.IsDesign; }
      set
      {
        SetDesignModeControl(value);
        paperView1.IsDesign = value;
      }
    }

    private void CommandStack_CanUndoRedoChanged(object sender, EventArgs e)
    {
      SetUndoRedo();
    }

    private void _selection_ActiveElementChanged(object sender, SelectionEventArgs e)
    {
      UpdateFontOptions(sender);
    }

    private void _selection_ActivePaperChanged(object sender, EventArgs e)
    {
      UpdateFontOptions(sender);
    }

    private void _snapping_ZoomLevelChanged(object sender, EventArgs e)
    {
      // Reads the zoom from paperView1.Snapping, not from _snapping. Setting the trackbar runs
      // tbZoom_ValueChanged, which rounds the value to a multiple of 10.
      tbZoom.Value = (int)paperView1.Snapping.ZoomLevel;
    }

    private void PaperView_NumberOfPagesChanged(object sender, EventArgs e)
    {
      UpdateNrOfPages();
    }

    /// <summary>
    /// Selection of the text has been changed. Update the toolbar buttons.
    /// </summary>
    private void _selection_TextSelectionChanged(object sender, EventArgs e)
    {
      // The sender must be a TextEditor or null, because any other type makes this cast throw. A
      // null sender is ignored by UpdateCheckedControls.
      var activeEditor = (TextEditor.TextEditor) sender;

      UpdateCheckedControls(activeEditor);
    }

    /// <summary>
    /// Mirrors the editor's current text style in the bold, italic and underline buttons and in
    /// both combo boxes. A null editor leaves all of them as they are.
    /// </summary>
    private void UpdateCheckedControls(TextEditor.TextEditor editor)
    {
      if (editor == null)
        return;

      if (editor.TextStyle != null)
      {
        tsbFontBold.Checked = editor.TextStyle.Bold;
        tsbFontItalic.Checked = editor.TextStyle.Italic;
        tsbFontUnderlined.Checked = editor.TextStyle.Underline;
        tscbFont.SelectedItem = editor.TextStyle.FamilyName;

        // The size list holds boxed whole floats from 6 to 40, and an item is matched by equality.
        // The size is therefore floored first, so a 10.5 style selects the 10 entry.
        var fontSize = (float) Math.Floor(editor.TextStyle.Size);
        tscbFontSize.SelectedItem = fontSize;
      }
      else
      {
        // With no text style the format buttons are cleared and both combo boxes are reset.
        tsbFontBold.Checked = false;
        tsbFontItalic.Checked = false;
        tsbFontUnderlined.Checked = false;
        tscbFont.SelectedItem = "";
        tscbFontSize.SelectedItem = "";
      }
    }

    private void DesignPanel_DesignModeChanged(object sender, EventArgs e)
    {
      InitializeButtons();
    }

    private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The preview dialog is shown modeless, so the control stays usable while it is open.
      var printPreviewDialog = new PrintPreviewDialog();

      // Get a new PrintDocument instance so the old printDocument won't be diposed after printing it.
      // The PrintDocument is diposed after printing so the garbage collector has to free the data in order to save memory.
      // Mono's preview also leaves its preview controller on the document it renders, which the printer's own one must not keep.
      var previewPrinter = new PrinterWrapper(paperView1);
      // The new document takes its printer settings and default page settings from the view's own
      // printer, so the preview matches the current page setup.
      previewPrinter.PrintDocument.PrinterSettings = paperView1.Printer.PrintDocument.PrinterSettings;
      previewPrinter.PrintDocument.DefaultPageSettings = paperView1.Printer.PrintDocument.DefaultPageSettings;

      printPreviewDialog.Document = previewPrinter.PrintDocument;

      printPreviewDialog.Show();
    }

    private void tsbPageSettings_Click(object sender, EventArgs e)
    {
      // After the page setup dialog the papers are invalidated so they are redrawn with the new
      // settings.
      paperView1.Printer.ShowPageSetup();
      paperView1.InvalidatePapers();
    }

    private void tsbPrint_Click(object sender, EventArgs e)
    {
      Print(true);
    }

    private void tsbAddPage_Click(object sender, EventArgs e)
    {
      paperView1.AddPage(true);
    }

    private void tsbRemovePage_Click(object sender, EventArgs e)
    {
      // NrOfPages is the number of the last page, so both the emptiness check and the message
      // refer to the last page. IsPageEmpty takes a zero-based index, so with 3 pages index 2 is
      // checked and the message shows 3.
      int activePageNr = paperView1.NrOfPages;

      // The user is asked only when the page holds content. An empty page goes straight to
      // RemovePage.
      if (paperView1.IsPageEmpty(activePageNr - 1) == false)
      {
        DialogResult result = MsgBox.Show(string.Format(ResDocPlugin.RemovePage, activePageNr),
                                          ResDocPlugin.Warning,
                                          MessageBoxButtons.YesNo,
                                          MessageBoxIcon.Exclamation);

        if (result == DialogResult.No)
          return;
      }

      paperView1.RemovePage(true);
    }

    private void tsbFontBold_Click(object sender, EventArgs e)
    {
      // Formatting applies only when the active element is a resizable selection that wraps a text
      // editor element. Any other selection makes the click do nothing.
      if (_selection.ActiveElement is ResizableSelection)
      {
        var selection = (ResizableSelection) _selection.ActiveElement;
        if (selection.ChildControl is TextEditorElement)
        {
          var textElement = (TextEditorElement) selection.ChildControl;

          // Inverts the bold state of the current text selection and then refreshes the buttons
          // from the editor's resulting style.
          textElement.BoldSelection = !textElement.BoldSelection;
          UpdateCheckedControls(textElement);
        }
      }
    }

    /// <summary>
    /// Same pattern as bold: only a wrapped text editor element is changed, and its italic state is
    /// inverted.
    /// </summary>
    private void tsbFontItalic_Click(object sender, EventArgs e)
    {
      if (_selection.ActiveElement is ResizableSelection)
      {
        var selection = (ResizableSelection) _selection.ActiveElement;
        if (selection.ChildControl is TextEditorElement)
        {
          var textElement = (TextEditorElement) selection.ChildControl;

          textElement.ItalicSelection = !textElement.ItalicSelection;
          UpdateCheckedControls(textElement);
        }
      }
    }

    /// <summary>
    /// Same pattern as bold, inverting the underline state of the text selection.
    /// </summary>
    private void tsbFontUnderlined_Click(object sender, EventArgs e)
    {
      if (_selection.ActiveElement is ResizableSelection)
      {
        var selection = (ResizableSelection) _selection.ActiveElement;
        if (selection.ChildControl is TextEditorElement)
        {
          var textElement = (TextEditorElement) selection.ChildControl;

          textElement.UnderlineSelection = !textElement.UnderlineSelection;
          UpdateCheckedControls(textElement);
        }
      }
    }

    /// <summary>
    /// Sets left alignment at the editor's selection and then refreshes the buttons. The center and
    /// right handlers below differ only in the alignment they pass.
    /// </summary>
    private void tsbAlignTextLeft_Click(object sender, EventArgs e)
    {
      if (_selection.ActiveElement is ResizableSelection)
      {
        var activeSelection = (ResizableSelection) _selection.ActiveElement;
        if (activeSelection.ChildControl is TextEditorElement)
        {
          var activeEditor = (TextEditorElement) activeSelection.ChildControl;

          activeEditor.SetAlignmentAtSelection(TextEditor.LineAlignment.Left);
          UpdateCheckedControls(activeEditor);
        }
      }
    }

    private void tsbAlignTextCenter_Click(object sender, EventArgs e)
    {
      if (_selection.ActiveElement is ResizableSelection)
      {
        var activeSelection = (ResizableSelection) _selection.ActiveElement;
        if (activeSelection.ChildControl is TextEditorElement)
        {
          var activeEditor = (TextEditorElement) activeSelection.ChildControl;

          activeEditor.SetAlignmentAtSelection(TextEditor.LineAlignment.Center);
          UpdateCheckedControls(activeEditor);
        }
      }
    }

    private void tsbAlignTextRight_Click(object sender, EventArgs e)
    {
      if (_selection.ActiveElement is ResizableSelection)
      {
        var activeSelection = (ResizableSelection) _selection.ActiveElement;
        if (activeSelection.ChildControl is TextEditorElement)
        {
          var activeEditor = (TextEditorElement) activeSelection.ChildControl;

          activeEditor.SetAlignmentAtSelection(TextEditor.LineAlignment.Right);
          UpdateCheckedControls(activeEditor);
        }
      }
    }

    /// <summary>
    /// Applies the chosen family to the active text element when the list closes. Closing the list
    /// without a selection makes SelectedItem null, and the exception that follows is swallowed, so
    /// nothing changes.
    /// </summary>
    private void tscbFont_DropDownClosed(object sender, EventArgs e)
    {
      try
      {
        if (_selection.ActiveElement is ResizableSelection)
        {
          var selection = (ResizableSelection) _selection.ActiveElement;
          if (selection.ChildControl is TextEditorElement)
          {
            var textElement = (TextEditorElement) selection.ChildControl;

            textElement.FamilyNameSelection = tscbFont.SelectedItem.ToString();
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The unboxing cast works because every item is a boxed float added in InitializeTextOptions.
    /// A null selection throws and the exception is swallowed here.
    /// </summary>
    private void tscbFontSize_DropDownClosed(object sender, EventArgs e)
    {
      try
      {
        if (_selection.ActiveElement is ResizableSelection)
        {
          var selection = (ResizableSelection) _selection.ActiveElement;
          if (selection.ChildControl is TextEditorElement)
          {
            var textElement = (TextEditorElement) selection.ChildControl;

            textElement.SizeSelection = (float) tscbFontSize.SelectedItem;
          }
        }
      }
      catch (Exception)
      {
      }
    }

    private void tsbPrintPDF_Click(object sender, EventArgs e)
    {
    }

    private void DesignDocumentation_Load(object sender, EventArgs e)
    {
      // Redraws the papers once the control has been loaded.
      paperView1.InvalidatePapers();
    }

    private void tstbNrOfPages_KeyUp(object sender, KeyEventArgs e)
    {
      // The page count is committed on Return or when the box loses focus. Both paths go through
      // SetNrOfPages.
      if (e.KeyCode == Keys.Return)
        SetNrOfPages();
    }

    private void tstbNrOfPages_Leave(object sender, EventArgs e)
    {
      SetNrOfPages();
    }

    /// <summary>
    /// The checkbox has already toggled itself by the time Click fires. The IsDesignMode setter
    /// then sets both boxes explicitly, so clicking the box that is already checked leaves it
    /// checked and the pair behaves like radio buttons.
    /// </summary>
    private void cbDesignMode_Click(object sender, EventArgs e)
    {
      IsDesignMode = true;
    }

    private void cbPreviewMode_Click(object sender, EventArgs e)
    {
      IsDesignMode = false;
    }

    private void btDecreaseZoom_Click(object sender, EventArgs e)
    {
      PaperView.DecreaseZoomLevel();
    }

    private void btIncreaseZoom_Click(object sender, EventArgs e)
    {
      PaperView.IncreaseZoomLevel();
    }

    /// <summary>
    /// Rounds the value to the nearest multiple of _zoomStep. Math.Round rounds halves to even, so
    /// 47 gives 50 and 45 gives 40. Assigning the rounded value raises this event once more, but
    /// that value is already a multiple, so the second pass changes nothing. Only the label is
    /// updated here; the view's zoom is set in tbZoom_MouseUp.
    /// </summary>
    private void tbZoom_ValueChanged(object sender, EventArgs e)
    {
      //valgoritem for getting every 10% (level) in trackBar
      tbZoom.Value = (int) Math.Round((float) tbZoom.Value/_zoomStep)*_zoomStep;
      UpdateZoomLevel();
    }

    private void tbZoom_MouseDown(object sender, MouseEventArgs e)
    {
      // Marks that a press started on the trackbar, so the following release pushes the zoom into
      // the view.
      _tbMouseDown = true;
    }

    private void tbZoom_MouseUp(object sender, MouseEventArgs e)
    {
      // The zoom is applied once, on release, instead of for every value passed while dragging. A
      // release without a matching press on the trackbar is ignored.
      if (_tbMouseDown)
        paperView1.Snapping.ZoomLevel = tbZoom.Value;

      _tbMouseDown = false;
    }

    private void cbLeftToRight_Click(object sender, EventArgs e)
    {
      // Changing View raises ViewChanged, which updates both orientation checkboxes through
      // SetViewCheckboxes.
      PaperView.View = ExtendedScrollableControl.ViewType.LeftToRight;
    }

    private void cbTopToBottom_Click(object sender, EventArgs e)
    {
      PaperView.View = ExtendedScrollableControl.ViewType.TopBottom;
    }

    private void PaperView_ViewChanged(object sender, EventArgs e)
    {
      SetViewCheckboxes();
    }

    private void PaperView_AfterScrolling(object sender, EventArgs e)
    {
      // Keeps the current page box in step with the scroll position.
      UpdateCurrentPage();
    }

    private void tbCurrentPage_Leave(object sender, EventArgs e)
    {
      // Leaving the box or pressing Return both try to jump to the typed page.
      GoToPageNr();
    }

    private void tbCurrentPage_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
        GoToPageNr();
    }

    private void tsbUndo_Click(object sender, EventArgs e)
    {
      PaperView.CommandStack.Undo();
    }

    private void tsbRedo_Click(object sender, EventArgs e)
    {
      PaperView.CommandStack.Redo();
    }
    
    /// <summary>
    /// In preview mode undo and redo stay disabled whatever the command stack reports.
    /// </summary>
    private void SetUndoRedo()
    {
      bool isDesignMode = this.IsDesignMode;

      tsbUndo.Enabled = PaperView.CommandStack.CanUndo && isDesignMode;
      tsbRedo.Enabled = PaperView.CommandStack.CanRedo && isDesignMode;
    }

    /// <summary>
    /// A null sender disables the font options. A resizable selection enables them only when it
    /// wraps a text editor element. Any other sender leaves the options as they were.
    /// </summary>
    private void UpdateFontOptions(object sender)
    {
      if (sender == null)
      {
        EnableFontOptions(false);
      }

      //Update font options
      if (sender is ResizableSelection)
      {
        var activeSelection = (ResizableSelection) sender;

        EnableFontOptions(activeSelection.ChildControl is TextEditorElement);
        // For a non-text child this is null, and UpdateCheckedControls then returns without
        // touching the buttons, which stay disabled.
        var activeEditor = activeSelection.ChildControl as TextEditorElement;
        UpdateCheckedControls(activeEditor);
      }
    }

    private void InitializeCheckboxes()
    {
      EnableFontOptions(false);

      tstbNrOfPages.Text = PaperView.NrOfPages.ToString();

      SetViewCheckboxes();
    }

    /// <summary>
    /// components is created in InitializeComponent, so after construction the handlers are
    /// detached on every disposing call. Detaching them stops the selection, the snapping and the
    /// view from keeping references to this control and calling into it after disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        paperView1.DesignModeChanged -= DesignPanel_DesignModeChanged;

        _selection.TextSelectionChanged -= _selection_TextSelectionChanged;
        _selection.ActivePaperChanged -= _selection_ActivePaperChanged;
        _selection.ActiveElementChanged -= _selection_ActiveElementChanged;

        _snapping.ZoomLevelChanged -= _snapping_ZoomLevelChanged;
        
        PaperView.NumberOfPagesChanged -= PaperView_NumberOfPagesChanged;
        PaperView.ViewChanged -= PaperView_ViewChanged;
        PaperView.AfterScrolling -= PaperView_AfterScrolling;

        PaperView.CommandStack.CanUndoRedoChanged -= CommandStack_CanUndoRedoChanged;
        
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeTextOptions()
    {
      // Fills the family list with the names of the installed font families.
      var families = new List<object>();

      foreach (FontFamily family in FontFamily.Families)
      {
        families.Add(family.Name);
      }

      tscbFont.Items.AddRange(families.ToArray());

      var fontSizes = new List<object>();
      // Adds sizes 6 through 40 inclusive, 35 entries in all, as boxed floats. The font size
      // handlers depend on that item type.
      for (float fontSize = 6; fontSize <= 40; fontSize++)
      {
        fontSizes.Add(fontSize);
      }

      tscbFontSize.Items.AddRange(fontSizes.ToArray());
    }

    /// <summary>
    /// Enables or disables all eight text formatting controls together.
    /// </summary>
    private void EnableFontOptions(bool enable)
    {
      tsbFontBold.Enabled = enable;
      tsbFontItalic.Enabled = enable;
      tsbFontUnderlined.Enabled = enable;
      tscbFont.Enabled = enable;
      tscbFontSize.Enabled = enable;
      tsbAlignTextLeft.Enabled = enable;
      tsbAlignTextCenter.Enabled = enable;
      tsbAlignTextRight.Enabled = enable;
    }

    /// <summary>
    /// Runs at construction and whenever the view's design mode changes. Page editing controls are
    /// usable only in design mode, and the undo/redo buttons and the mode checkboxes are brought in
    /// line at the same time.
    /// </summary>
    private void InitializeButtons()
    {
      bool isDesignMode = this.IsDesignMode;

      tsbPageSettings.Enabled = isDesignMode;
      tsbAddPage.Enabled = isDesignMode;
      tsbRemovePage.Enabled = isDesignMode;
      tslNrOfPages.Enabled = isDesignMode;
      tstbNrOfPages.Enabled = isDesignMode;

      SetUndoRedo();
      SetDesignModeControl(isDesignMode);

    }

    /// <summary>
    /// Builds a serializable snapshot of printer, page, grid, zoom and view settings plus one
    /// description per paper, in PaperControls order.
    /// </summary>
    public PaperViewDescription GetPaperViewDescription()
    {
      var paperViewDescription = new PaperViewDescription();

      PrintDocument printDocument = paperView1.Printer.PrintDocument;

      paperViewDescription.GlobalPaperSettings.Landscape = printDocument.DefaultPageSettings.Landscape;
      paperViewDescription.GlobalPaperSettings.Margins = printDocument.DefaultPageSettings.Margins;
      // PaperSize is given in hundredths of an inch, and multiplying by 0.254 stores millimetres.
      // An A4 paper of 827 x 1169 becomes about 210.06 x 296.93 mm.
      paperViewDescription.GlobalPaperSettings.Size =
        new SizeF(printDocument.DefaultPageSettings.PaperSize.Width*0.254f,
                  printDocument.DefaultPageSettings.PaperSize.Height*0.254f);
      paperViewDescription.GlobalPaperSettings.PaperKind = printDocument.DefaultPageSettings.PaperSize.Kind;
      paperViewDescription.PaperSource = printDocument.DefaultPageSettings.PaperSource;
      paperViewDescription.PrinterName = printDocument.DefaultPageSettings.PrinterSettings.PrinterName;

      paperViewDescription.GridWidth = _snapping.GridWidth;
      paperViewDescription.GlobalUnit = _snapping.GlobalUnit;
      paperViewDescription.ShowGrid = PaperView.ShowGrid;
      paperViewDescription.DrawFullGrid = PaperView.DrawFullGrid;
      paperViewDescription.EnableSnapping = PaperView.Snapping.EnableGrid;

      paperViewDescription.ZoomingLevel = PaperView.Snapping.ZoomLevel;
      // The view type is stored as its integer value and cast back in SetPaperViewDescription.
      paperViewDescription.ViewType = (int) PaperView.View;
      paperViewDescription.PrintPaperMargin = PaperView.DrawPaperMargin;
      paperViewDescription.MoreCurveDetails = PaperView.MoreCurveDetails;
      paperViewDescription.IsDesignMode = PaperView.IsDesign;

      paperViewDescription.IsPropertiesExpanded = propertiesExpander.IsExpanded;
      paperViewDescription.PropertiesSplitterDistance = splitContainerExpander1.SplitterDistanceRelative;

      foreach (PaperControl paperControl in paperView1.PaperControls)
      {
        DesignPageDescription page = paperControl.ContentPanel.GetPageDescription();
        paperViewDescription.PaperDescription.Add(page);
      }

      return paperViewDescription;
    }

    /// <summary>
    /// Writes the layout snapshot as indented XML to the given path, replacing any existing file.
    /// Only UnauthorizedAccessException is caught, so other I/O or serialization errors reach the
    /// caller.
    /// </summary>
    public void SaveLayout(string FilePath)
    {
      try
      {
        PaperViewDescription paperViewDescription = GetPaperViewDescription();

        var settings = new XmlWriterSettings();
        // Entitize writes line breaks in values as character references, so multi-line text keeps
        // its line breaks when it is read back.
        settings.NewLineHandling = NewLineHandling.Entitize;
        settings.Indent = true;

        var xs = new XmlSerializer(typeof (PaperViewDescription));

        using (XmlWriter sw = XmlWriter.Create(FilePath, settings))
        {
          xs.Serialize(sw, paperViewDescription);
        }
      }
      catch (UnauthorizedAccessException)
      {
        // happens if the layout file in the program folder could not be created
      }
    }

    /// <summary>
    /// Applies a snapshot to the printer, the view and every page. A null layout is ignored. Layout
    /// is suspended and the command stack's SuspendStack flag is set for the whole load, and the
    /// finally block restores both even if a step throws.
    /// </summary>
    public void SetPaperViewDescription(PaperViewDescription layout)
    {
      if (layout == null)
        return;

      SuspendLayout();
      PaperView.SuspendLayout();
      PaperView.CommandStack.SuspendStack = true;

      try
      {
        PrintDocument printDocument = paperView1.Printer.PrintDocument;

        //Printer name
        //
        foreach (string printer in PrinterSettings.InstalledPrinters)
        {
          // The saved printer is matched case-insensitively against the installed printers. If
          // none matches, the current printer stays selected.
          if (printer.ToLower().Equals(layout.PrinterName.ToLower()) == true)
          {
            printDocument.DefaultPageSettings.PrinterSettings.PrinterName = layout.PrinterName;
            printDocument.PrinterSettings.PrinterName = layout.PrinterName;
            break;
          }
        }

        // Page settings
        //
        PaperSize paperSize = printDocument.DefaultPageSettings.PaperSize;
        //Check for the kind of paper in the printers page sizes. PaperSize is readonly
        for (int i = 0; i < printDocument.PrinterSettings.PaperSizes.Count; i++)
        {
          // PaperSize is read-only here, so the first size of the printer with the saved kind is
          // used. If the printer has no such kind, the current size is kept.
          if (printDocument.PrinterSettings.PaperSizes[i].Kind == layout.GlobalPaperSettings.PaperKind)
          {
            paperSize = printDocument.PrinterSettings.PaperSizes[i];
            break;
          }
        }

        printDocument.DefaultPageSettings.Landscape = layout.GlobalPaperSettings.Landscape;
        printDocument.DefaultPageSettings.Margins = layout.GlobalPaperSettings.Margins;
        printDocument.DefaultPageSettings.PaperSize = paperSize;

        // PaperSize.Width and Height can only be set on a custom size. The saved millimetres are
        // converted back to hundredths of an inch and truncated, so 210 mm becomes 826.
        if (printDocument.DefaultPageSettings.PaperSize.Kind == PaperKind.Custom)
        {
          printDocument.DefaultPageSettings.PaperSize.Width = (int) (layout.GlobalPaperSettings.Size.Width/0.254f);
          printDocument.DefaultPageSettings.PaperSize.Height = (int) (layout.GlobalPaperSettings.Size.Height/0.254f);
        }

        printDocument.DefaultPageSettings.PaperSource = layout.PaperSource;

        // The pages are dropped and their paper sizes cleared before the new count is set, so the
        // new pages take the page settings just applied.
        PaperView.NrOfPages = 0;
        PaperView.ClearPaperSize(); //removes the paersize of the pages so the pages can adopt to the new PrintDocument settings

        _snapping.GlobalUnit = layout.GlobalUnit;
        _snapping.GridWidth = layout.GridWidth;
        // Sets the page count before the loop below, which indexes PaperControls from 0 to Count -
        // 1 and relies on one paper existing for each saved description.
        PaperView.NrOfPages = layout.PaperDescription.Count;
        PaperView.ShowGrid = layout.ShowGrid;
        PaperView.DrawFullGrid = layout.DrawFullGrid;
        PaperView.Snapping.EnableGrid = layout.EnableSnapping;
        PaperView.Snapping.ZoomLevel = layout.ZoomingLevel;
        PaperView.View = (ExtendedScrollableControl.ViewType) layout.ViewType;
        PaperView.DrawPaperMargin = layout.PrintPaperMargin;
        PaperView.MoreCurveDetails = layout.MoreCurveDetails;

        splitContainerExpander1.SplitterDistanceRelative = layout.PropertiesSplitterDistance;
        propertiesExpander.IsExpanded = layout.IsPropertiesExpanded;

        for (int i = 0; i < layout.PaperDescription.Count; i++)
        {
          DesignPageDescription pageDescription = layout.PaperDescription[i];
          paperView1.PaperControls[i].ContentPanel.SetPageDescription(pageDescription);
        }

        //Call at the end! Because it needs a complete loaded layout for e.g. to know which font has been set.
        PaperView.IsDesign = layout.IsDesignMode;

        // Once everything is applied, the info container is told that updating is finished, the
        // property grid is refreshed and the scale factor is recalculated.
        _infoContainer.FinishUpdating();
        designElementSelection1.UpdatePropertyGrid();
        PaperView.SetScaleFactor();
      }
      finally
      {
        PaperView.ResumeLayout();
        ResumeLayout();
        PaperView.CommandStack.SuspendStack = false;
      }
    }

    /// <summary>
    /// A missing file only resets the paper source to a new PaperSource and leaves the rest of the
    /// view unchanged.
    /// </summary>
    public void LoadLayout(string filePath)
    {
      if (File.Exists(filePath) == false)
      {
        PrintDocument printDocument = paperView1.Printer.PrintDocument;
        printDocument.DefaultPageSettings.PaperSource = new PaperSource();
        return;
      }

      try
      {
        // The XML is read with DTD processing prohibited and no resolver. Any exception from
        // reading or applying the file is swallowed, so the caller gets no error.
        using (Stream sr = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
        {
          var xs = new XmlSerializer(typeof (PaperViewDescription));

          var layout = (PaperViewDescription) xs.Deserialize(reader);

          SetPaperViewDescription(layout);
        }
      }
      catch (Exception)
      {
      }
    }

    public void Print(bool withDialog)
    {
      // Shows the print dialog first when asked; otherwise prints directly with the current
      // settings.
      if (withDialog)
        paperView1.Printer.PrintWithDialog();
      else
        paperView1.Printer.Print();
    }

    /// <summary>
    /// Returns the layout as an XML string, or null if building or serializing it fails, so callers
    /// must handle null.
    /// </summary>
    public string GetXmlLayout()
    {
      try
      {
        PaperViewDescription layout = GetPaperViewDescription();
        return ObjectHelper.SerializeObject<PaperViewDescription>(layout);
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Counterpart of GetXmlLayout. Parse and apply errors are swallowed.
    /// </summary>
    public void SetXmlLayout(string xmlLayout)
    {
      try
      {
        PaperViewDescription layout = ObjectHelper.DeserializeObject<PaperViewDescription>(xmlLayout);
        SetPaperViewDescription(layout);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Sets the layout on one page only.
    /// If there is no paper, a paper will be created using the printer settings made in the printer settings section of the xml file.
    /// </summary>
    public void LoadOnePage(DesignPageDescription desc)
    {
      // Reduces the view to a single page and applies the description to that page.
      PaperView.NrOfPages = 1;

      PaperView.PaperControls[0].ContentPanel.SetPageDescription(desc);
    }

    private void SetNrOfPages()
    {
      int nrOfPages = 0;

      // Text that is not a number puts the current count back into the box.
      if (int.TryParse(tstbNrOfPages.Text, out nrOfPages))
      {
        // Reducing the count asks for confirmation. The message names the first page that would
        // go: with 5 pages and 3 entered it shows 4. Cancelling puts the current count back into
        // the box.
        if (PaperView.NrOfPages > nrOfPages)
        {
          DialogResult result = MsgBox.Show(string.Format(ResDocPlugin.DeleteSeveralPages, nrOfPages + 1),
                                            ResDocPlugin.Warning,
                                            MessageBoxButtons.OKCancel,
                                            MessageBoxIcon.Exclamation);

          if (result != DialogResult.OK)
          {
            tstbNrOfPages.Text = PaperView.NrOfPages.ToString();
            return;
          }
        }

        PaperView.SetNrOfPages(nrOfPages, true);
      }
      else
      {
        tstbNrOfPages.Text = PaperView.NrOfPages.ToString();
      }
    }

    /// <summary>
    /// Keeps the two mode checkboxes mutually exclusive.
    /// </summary>
    private void SetDesignModeControl(bool isDesignMode)
    {
      cbDesignMode.Checked = isDesignMode;
      cbPreviewMode.Checked = !isDesignMode;
    }

    private void UpdateZoomLevel()
    {
      // Shows the trackbar value with a percent sign, for example "50 %".
      lbZoomLevel.Text = string.Format("{0} %", tbZoom.Value);
    }

    private void SetViewCheckboxes()
    {
      // Exactly one orientation checkbox is checked for the two view types handled here.
      cbLeftToRight.Checked = (PaperView.View == ExtendedScrollableControl.ViewType.LeftToRight);
      cbTopToBottom.Checked = (PaperView.View == ExtendedScrollableControl.ViewType.TopBottom);
    }

    private void UpdateCurrentPage()
    {
      tbCurrentPage.Text = PaperView.CurrentPageNr.ToString();
    }

    private void GoToPageNr()
    {
      int pageNr = -1;

      // Page numbers are 1-based. A number outside 1 to NrOfPages, such as 7 with 4 pages, or text
      // that is not a number puts the current page back into the box.
      if (int.TryParse(tbCurrentPage.Text, out pageNr))
      {
        if (pageNr < 1 || pageNr > PaperView.NrOfPages)
        {
          tbCurrentPage.Text = PaperView.CurrentPageNr.ToString();
          return;
        }

        PaperView.CurrentPageNr = pageNr;
      }
      else
      {
        tbCurrentPage.Text = PaperView.CurrentPageNr.ToString();
      }
    }

    /// <summary>
    /// Writes the count to both the toolbar box and the "/ n" label beside the current page box,
    /// then refreshes the current page.
    /// </summary>
    private void UpdateNrOfPages()
    {
      string nrOfPages = PaperView.NrOfPages.ToString();
      tstbNrOfPages.Text = nrOfPages;
      lbNrOfPages.Text = string.Format("/ {0}", nrOfPages);

      UpdateCurrentPage();
    }
  }

  #region private members

  public partial class DesignDocumentation
  {
    /// <summary>
    /// Shared selection taken from the service locator in the constructor. It drives the font
    /// option state and the text style buttons.
    /// </summary>
    private ElementSelection _selection = null;
    private Snapping _snapping = null;
    private ElementInfoContainer _infoContainer = null;
    /// <summary>
    /// Step used to round the trackbar value. It matches the trackbar's small and large change of
    /// 10.
    /// </summary>
    private int _zoomStep = 10;
    /// <summary>
    /// Used only in the constructor to fetch the shared services.
    /// </summary>
    private ServiceLocator _serviceLocator = null;

    //when mouse down the zoom value shoul not be changed
    private bool _tbMouseDown = false;
  }

  #endregion
}
