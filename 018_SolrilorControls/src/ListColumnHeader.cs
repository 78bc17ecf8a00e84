/*
 * Draws a row of column headers from left to right and lets the user drag the boundary after each
 * column to change its width. Each Column raises Changed when its width or text is set. The
 * ColumnCollection subscribes to every column it holds and re-raises that as its own Changed, and
 * the control answers by repainting and raising its own Changed. Mouse handling hit-tests each
 * position against running sums of widths: a press on a splitter stores its index in dragging,
 * later moves resize that column, and a left-button release ends the drag. A nested converter lets
 * the forms designer write columns out as constructor calls.
 */
using System;
using System.Design;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace Solrilor.Controls
{

	[Designer(typeof(ListColumnHeaderDesigner))]
	public class ListColumnHeader : System.Windows.Forms.Control
	{
    public delegate void ChangedEventHandler(object sender, EventArgs e);
    public event ListColumnHeader.ChangedEventHandler Changed;
    /// <summary>
    /// Raised from columns_Changed after the repaint request, so it follows every column edit, add,
    /// remove, replace and clear.
    /// </summary>
    private void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }


    /// <summary>
    /// Splitters are tested first, so a point within 4 pixels either side of a column's right edge
    /// reports that splitter even past the last column. Example with widths 50, 80 and 40:
    /// splitters sit at 50, 130 and 170, so x = 128 gives Splitter 1, x = 60 gives Column 1 and x =
    /// 200 gives NoHit. With resizing off only Column or NoHit come back.
    /// </summary>
    protected virtual MouseCheckResult CheckMousePosition (int x, int y)
    {
      int[] splitters = GetSplitterPositions ();
      for (int i = 0; i < splitters.Length; i++) 
      {
        if (Math.Abs(x - splitters[i]) < 5 && allowColumnResizing)
          return new MouseCheckResult(MouseHitType.Splitter, i);
      } 

      int column = PosToColumn (x,y);
      if (column == -1)
        return new MouseCheckResult(MouseHitType.NoHit, 0);

      // A point in the last 5 pixels of the control's width also counts as the splitter of the
      // column under it, even far from that column's own right edge.
      if (x >= this.Width - 5 && allowColumnResizing)
        return new MouseCheckResult(MouseHitType.Splitter, column);

      return new MouseCheckResult(MouseHitType.Column, column);
    }

    /// <summary>
    /// Expects client coordinates; the designer converts screen points before calling it.
    /// </summary>
    public bool IsMouseOverSplitter (Point p)
    {
      MouseCheckResult m = this.CheckMousePosition (p.X, p.Y);
      return (m.Type == MouseHitType.Splitter);
    }


    // _____________________________ ColumnConverter _____________________________

    public class ColumnConverter : ExpandableObjectConverter
    {
      /// <summary>
      /// Reporting InstanceDescriptor support lets designer serialization ask ConvertTo for a
      /// constructor call.
      /// </summary>
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        if (destinationType == typeof(InstanceDescriptor))
          return true;

        return base.CanConvertTo(context, destinationType);
      }

      public override object ConvertTo(
        ITypeDescriptorContext context,
        CultureInfo culture,
        object value,
        Type destinationType)
      {
        if (destinationType == typeof(InstanceDescriptor))
        {
          // Only Width and Text go to the (int, string) constructor, so MinWidth in generated code
          // stays at its default of 10. The final true marks the description as complete.
          ConstructorInfo ci = typeof(Column).GetConstructor(new Type[] {typeof(int), typeof(string)});
          Column g = (Column) value;
          return new InstanceDescriptor(ci, new Object[] { g.Width, g.Text }, true);
        }

        return base.ConvertTo(context, culture, value, destinationType);
      }
 
    }



    // ==================== Column ColumnCollection =============================================

    [TypeConverter(typeof(ListColumnHeader.ColumnConverter))]
    public class Column 
    {
      public delegate void ChangedEventHandler(object sender, EventArgs e);
      public event ListColumnHeader.Column.ChangedEventHandler Changed;
      private void OnChanged()
      {
        if (Changed != null)
          Changed(this, EventArgs.Empty);
      }

      /// <summary>
      /// Width and Text setters raise Changed on every set, even with an unchanged value; MinWidth
      /// raises nothing.
      /// </summary>
      private int _width;
      private string _text;
      private const int _DefaultWidth = 50;
      private const string _DefaultText = "Column";
      /// <summary>
      /// Lower bound applied only by SetSplitterPos; setting Width directly is not limited by it.
      /// </summary>
      private int _MinWidth = 10;

      public Column()
      {
        _width = _DefaultWidth;
        _text = _DefaultText;
      }

      /// <summary>
      /// Stores the values unchecked and raises no Changed, since nothing is subscribed yet.
      /// </summary>
      public Column(int width, string text)
      {
        _width = width;
        _text = text;
      }

      [DefaultValue(_DefaultWidth)]
      public int Width
      {
        get {return _width;}
        set 
        {
          _width = value;
          OnChanged();
        }
      }

      [DefaultValue(_DefaultText)]
      public string Text
      {
        get {return _text;}
        set 
        {
          _text = value; 
          OnChanged();
        }
      }

      public int MinWidth
      {
        get {return _MinWidth;}
        set {_MinWidth = value;}
      }
    }

    public class ColumnCollection : CollectionBase
    {
      public delegate void ChangedEventHandler(object sender, System.EventArgs e);
      public event ListColumnHeader.ColumnCollection.ChangedEventHandler Changed;
      private void OnChanged()
      {
        if (Changed != null)
          Changed(this, EventArgs.Empty);
      }

      /// <summary>
      /// One delegate instance shared by all columns, so the -= in OnRemove and OnSet detaches
      /// exactly what OnInsert attached.
      /// </summary>
      private ListColumnHeader.Column.ChangedEventHandler objectChangedHandler;

      public ColumnCollection()
      {
        objectChangedHandler = new ListColumnHeader.Column.ChangedEventHandler(this.ColumnChanged);
      }

      private void ColumnChanged(Object sender, EventArgs e)
      {
        OnChanged();
      }

      public Column this[int index]
      {
        get {return ((Column)List[index]);}
        set {List[index] = value;}
      }

      public int Add(Column value)  {return(List.Add(value));}
      public int IndexOf(Column column) {return List.IndexOf(column);}
      public void Insert(int index, Column column) {List.Insert(index, column);}
      public void Remove(Column column) {List.Remove(column);}
      public bool Contains(Column column) {return List.Contains(column);}


      /// <summary>
      /// Subscribing before the item is stored lets later edits to the column's Width or Text
      /// bubble up as this collection's Changed.
      /// </summary>
      protected override void OnInsert(int index, Object value)
      {
        if (!(value is Column))
          throw new ArgumentException(ResZalraNexControls.ValueMustBeOfTypeCollection,"value");

        ((Column)value).Changed += objectChangedHandler;
      }

      protected override void OnRemove(int index, Object value)
      {
        if (!(value is Column))
          throw new ArgumentException(ResZalraNexControls.ValueMustBeOfTypeCollection, "value");
        ((Column)value).Changed -= objectChangedHandler;
      }

      /// <summary>
      /// Moves the subscription from the replaced column to the new one, so the old column no
      /// longer raises through this collection.
      /// </summary>
      protected override void OnSet(int index, Object oldValue, Object newValue)
      {
        if (!(newValue is Column))
          throw new ArgumentException(ResZalraNexControls.NewValueMustBeOfTypeCollection, "newValue");

        ((Column)oldValue).Changed -= objectChangedHandler;
        ((Column)newValue).Changed += objectChangedHandler;
      }

      protected override void OnValidate(Object value)
      {
        if (!(value is Column))
          throw new ArgumentException(ResZalraNexControls.ValueMustBeOfTypeCollection);
      }

      /// <summary>
      /// Each completed change of membership raises Changed once, after the list is updated, so
      /// handlers see the new contents.
      /// </summary>
      protected override void OnClearComplete() 
      {
        OnChanged();
      }

      protected override void OnInsertComplete(int index, object value)
      {
        OnChanged();
      }

      protected override void OnRemoveComplete(int index, object value)
      {
        OnChanged();
      }

      protected override void OnSetComplete(int index, object oldValue, object newValue)
      {
        OnChanged();
      }	
    }

    /// <summary>
    /// Index holds a splitter index for Splitter, a column index for Column, and 0 for NoHit.
    /// </summary>
    protected class MouseCheckResult
    {
      private MouseHitType type;
      private int index;

      public int Index {get {return index;}}
      public MouseHitType Type {get {return type;}}

      public MouseCheckResult (MouseHitType type, int index)
      {
        this.type = type;
        this.index = index;
      }
    }


    // ============================= Eigenschaften etc. ===============================
    private ColumnCollection columns;
    [Browsable(false)]
    public int ColumnCount
    {
      get {return columns.Count;}
    }

    [Category("Misc")]
    [Description("The columns in the list header.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Localizable(true)]
    public ColumnCollection Columns
    {
      get {return this.columns;}

    }

    /// <summary>
    /// Hidden from serialization because widths are already written through Columns. Each assigned
    /// width raises Changed and a repaint.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int[] ColumnWidths
    {
      get {
        int[] ret = new int[columns.Count];
        for (int i = 0; i < columns.Count; i++)
          ret[i] = columns[i].Width;
        return ret;
      }

      set {
        // Copies only as many widths as both sides have: with 3 columns, an array of 5 uses the
        // first 3, and an array of 2 leaves the third column unchanged.
        int x = Math.Min(value.Length, columns.Count);
        for (int i = 0; i < x; i++) 
        {
          columns[i].Width = value[i];
        }
      }
    }


    /// <summary>
    /// Read by CheckMousePosition; when false no splitter is reported, so a new drag cannot start.
    /// </summary>
    private bool allowColumnResizing;
    [Category("Misc"),
    Description("Allow column resizing with the mouse.")]
    public bool AllowColumnResizing
    {
      get {return allowColumnResizing;}
      set {allowColumnResizing = value;}
    }

    // ========================= Konstruktoren etc. ====================================
    protected int dragging = -1;
    private System.ComponentModel.Container components;
		
    public ListColumnHeader()
    {
      this.InitializeComponent();
      // The collection must exist before the handler is attached; from then on every column change
      // reaches columns_Changed.
      columns = new ColumnCollection();
      columns.Changed += new ColumnCollection.ChangedEventHandler(this.columns_Changed);
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    private void columns_Changed(object sender, EventArgs e)
    {
      this.Invalidate();
      OnChanged();
    }


    /// <summary>
    /// Invalidates so the whole header is redrawn at the new size.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      base.OnResize (e);
      Invalidate();
    }

    /// <summary>
    /// Columns are laid out from x = 0 with no scroll offset, and cells beyond the control's width
    /// are drawn and clipped.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pe)
    {
      Brush b = new SolidBrush (ForeColor);

      int x = 0;
      int y = 0;
      int height = this.Height;
      for (int i = 0; i < ColumnCount; i++)
      {
        int width = this.Columns[i].Width;

        // The rectangle is one pixel smaller than the cell so the right and bottom lines fall
        // inside it: width 50 at x = 0 spans 0 to 49 and the next cell starts at 50. Light lines
        // go top and left, dark ones right and bottom, with text centered both ways.
        Rectangle r = new Rectangle(x,y,width-1, height-1);
        pe.Graphics.DrawLine (Pens.White, r.Left, r.Top, r.Left, r.Bottom);
        pe.Graphics.DrawLine (Pens.White, r.Left, r.Top, r.Right, r.Top);
        pe.Graphics.DrawLine (Pens.Black, r.Right, r.Top, r.Right, r.Bottom);
        pe.Graphics.DrawLine (Pens.Black, r.Left, r.Bottom, r.Right, r.Bottom);

        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;

        pe.Graphics.DrawString (this.Columns[i].Text, this.Font, b, r, format);

        x += width;
      }
      b.Dispose();

      base.OnPaint (pe);
    }

    /// <summary>
    /// Each entry is a column's right edge, the running sum of widths: widths 50, 80, 40 give 50,
    /// 130, 170. No columns give an empty array.
    /// </summary>
    public int[] GetSplitterPositions()
    {
      int[] pos = new int[columns.Count];
      int x = 0;
      for (int i = 0; i < columns.Count; i++) 
      {
        x += columns[i].Width;
        pos[i] = x;
      }
      return pos;
    }


    /// <summary>
    /// Both ends are inclusive, so a boundary belongs to the left column: with widths 50 and 80, x
    /// = 50 gives 0 and x = 51 gives 1. Negative x or x beyond the total width gives -1; y is not
    /// used.
    /// </summary>
    protected virtual int PosToColumn (int x, int y)
    {
      int sx = 0;
      for (int i = 0; i < columns.Count; i++)
      {
        int next = sx + columns[i].Width;
        if (sx <= x && x <= next)
          return i;
        sx = next;
      }
      return -1;

    }

    /// <summary>
    /// Sets the width to x minus the column's left edge, raised to MinWidth; columns to the right
    /// shift instead of shrinking. With widths 50 and 80, SetSplitterPos(1, 100) gives width 50,
    /// while x = 55 would give 5 and becomes 10.
    /// </summary>
    public void SetSplitterPos (int index, int x)
    {
      int sx = 0;
      for (int i = 0; i < index; i++)
        sx += columns[i].Width;

      int width = x-sx;
      if (width < columns[index].MinWidth)
        width = columns[index].MinWidth;

      columns[index].Width = width;
    }

    /// <summary>
    /// Inclusive pixel range of a column: with widths 50 and 80, index 1 gives 50 and 129.
    /// </summary>
    public void GetColumnLimits (int index, out int xLeft, out int xRight) 
    {
      int sx = 0;
      for (int i = 0; i < index; i++)
        sx += columns[i].Width;

      xLeft = sx;
      xRight = sx + columns[index].Width - 1;
    }



    /// <summary>
    /// During a drag every move resizes the dragged column and the cursor is left as is; otherwise
    /// a resize cursor shows over a splitter.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove (e);

      if (dragging >= 0)
      {
        SetSplitterPos (dragging, e.X);
        return;
      }

      MouseCheckResult m = CheckMousePosition (e.X, e.Y);
      if (m.Type == MouseHitType.Splitter)
      {
        this.Cursor = Cursors.SizeWE;
        return;
      }

      this.Cursor = Cursors.Default;
    }

    // ======================== MouseHit ===========================
    protected enum MouseHitType {NoHit, Column, Splitter};

    /// <summary>
    /// Only a left press on a splitter starts a drag; a press on a column does nothing. The width
    /// is applied at once so the edge jumps to the pointer.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown (e);
      if (e.Button == MouseButtons.Left)
      {
        MouseCheckResult m = CheckMousePosition (e.X, e.Y);
        if (m.Type == MouseHitType.NoHit)
          return;

        if (m.Type == MouseHitType.Splitter)
        {
          dragging = m.Index;
          SetSplitterPos (m.Index, e.X);
          return;
        }
      }
    }

    /// <summary>
    /// Any left release clears dragging, whether or not a drag was in progress.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp (e);
      if (e.Button == MouseButtons.Left)
      {
        dragging = -1;
      }
    }

    /// <summary>
    /// Widths follow only the horizontal factor and are truncated, so 50 scaled by 1.25 becomes 62;
    /// MinWidth is not applied here.
    /// </summary>
    protected override void ScaleCore(float dx, float dy)
    {
      base.ScaleCore (dx, dy);

      foreach (Column col in columns) 
      {
        col.Width = (int)(col.Width * dx);
      }
    }
 
  }  
}
