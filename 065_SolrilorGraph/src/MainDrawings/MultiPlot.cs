#region

using System.Drawing;
using Solrilor.Graph.Drawing;

#endregion

namespace Solrilor.Graph.MainDrawings
{
  /// <summary>
  /// Grid of drawings with a title row: layout row 0 holds the title, and plot row r sits in layout
  /// row r+1.
  /// </summary>
  public class MultiPlot : Drawing
  {
    /// <summary>
    /// Plot title
    /// </summary>
    BoxLabel title;

    /// <summary>
    /// Grid layout
    /// </summary>
    Layout.Layout layout;

    /// <summary>
    /// Number of plot rows
    /// </summary>
    int nRows;

    /// <summary>
    /// Number of plot columns
    /// </summary>
    int nCols;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="nRows">no of rows in the grid</param>
    /// <param name="nCols">no of columns in the grid</param>
    public MultiPlot(int nRows, int nCols)
    {
      this.nRows = nRows;
      this.nCols = nCols;
      SetupDrawing();
    }

    /// <summary>
    /// Drawing Title
    /// </summary>
    public string Title
    {
      get { return title.Text; }
      set { title.Text = value; }
    }

    /// <summary>
    /// Add one Drawing (which can include MultiPlots) to the row, col position
    /// </summary>
    /// <param name="drw">Drawing to be added</param>
    /// <param name="row">Associated row</param>
    /// <param name="col">Associated column</param>
    public void AddPlot(Drawing drw, int row, int col)
    {
      AddPlot(drw, row, col, 1, 1);
    }

    /// <summary>
    /// Add one Drawing (which can include MultiPlots) to the row, col position
    /// with row and column span
    /// </summary>
    /// <param name="drw">Drawing to be added</param>
    /// <param name="row">Associated row</param>
    /// <param name="col">Associated column</param>
    /// <param name="rowSpan">Number of rows spanned</param>
    /// <param name="colSpan">Number of columns spanned</param>
    public void AddPlot(Drawing drw, int row, int col, int rowSpan, int colSpan)
    {
      // The extra +1 shifts past the title row; the end indices are inclusive, so a span of 1
      // covers a single cell.
      layout.Add(drw, row + 1, row + 1 + rowSpan - 1, col, col + colSpan - 1);
    }

    /// <summary>
    /// Setup the drawing to plot into the area
    /// </summary>
    void SetupDrawing()
    {
      // One extra row holds the title.
      layout = new Solrilor.Graph.Layout.Layout(nRows + 1, nCols);
      layout.RecalculateLayoutEvent += Layout_OnRecalculateLayoutEvent;
      layout.SetMargin(1.0f);
      Add(layout);

      CreateTitle();
      title.Alignment = ContentAlignment.TopCenter;
      title.SetPaddingY(1.0f);
      title.LabelFontFamilyName = "Arial";
      title.LabelFontEmSize = 14.0f;
      title.LabelFontStyle = FontStyle.Regular;
      // The title spans every column of row 0.
      layout.Add(title, 0, 0, 0, nCols - 1);
    }

    protected virtual void CreateTitle()
    {
      title = new BoxLabel();
    }

    protected virtual void Layout_OnRecalculateLayoutEvent(object sender, Layout.Layout.RecalculateEventArgs e)
    {
      SizeF sizetitle = title.PreferredSize(e.ctx);

      // An empty or unmeasurable title takes no height, giving all the space to the plots.
      if(float.IsNaN(sizetitle.Height) || title.Text == "")
      {
        sizetitle.Height = 0;
      }
      float heightTitle = sizetitle.Height + e.layout.PaddingBottom + e.layout.PaddingTop;
      float heightDisponible = e.bounds.Height;
      float widthDisponible = e.bounds.Width;
      // With nRows or nCols zero this divides by zero.
      float heightPerRow = (heightDisponible - heightTitle)/nRows;
      float widthPerCol = widthDisponible/nCols;

      // Only interior boundaries are set: nCols-1 dividers for nCols equal columns.
      for(int y = 0; y < nCols - 1; y++)
      {
        e.layout.XPosLay[y] = (y + 1)*widthPerCol;
      }
      // The first row boundary sits under the title; later rows share the remaining height
      // equally.
      e.layout.YPosLay[0] = heightTitle;
      for(int i = 0; i < nRows - 1; i++)
      {
        e.layout.YPosLay[i + 1] = heightTitle + (i + 1)*heightPerRow;
      }
    }
  }
}
