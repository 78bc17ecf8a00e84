/*
 * Turns the panel drawing's hooks into public events, so outside code can react to its elements.
 * The add, remove and change hooks just raise their event with the affected element. The
 * popup-menu and double-click requests run the base handling first and then raise their event. The
 * class also holds plain slots for a flag, a host control and an area controller, which other
 * classes such as the image surface fill in.
 */
#region

using System;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;

#endregion

namespace Solrilor.Graph.MainDrawings
{
  public class Drawing : Solrilor.Graph.Layout.PanelDrawing
  {
    public Drawing()
    {
    }

    #region Properties

    /// <summary>
    /// Plain stored flag; nothing in this class reads or sets it, so its meaning rests with the
    /// callers.
    /// </summary>
    public bool IsDrawing
    {
      get { return _IsDrawing; }
      set { _IsDrawing = value; }
    }

    /// <summary>
    /// Host control; the image surface uses it for a reference device context and a clipboard
    /// window handle, so it must be set before rendering there.
    /// </summary>
    public Control DrawingControl
    {
      get { return _DrawingControl; }
      set { _DrawingControl = value; }
    }

    public DrawingAreaController Controller
    {
      get { return _controller; }
      set { _controller = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Disposes this drawing object itself; any element cleanup is left to the inherited Dispose.
    /// </summary>
    public void DisposeAllDrawingElements()
    {
      Dispose();
    }

    #endregion

    #region Events

    public event EventHandler<DrawingElementEventArgs> DrawingElementChanged;

    public event EventHandler<DrawingElementEventArgs> DrawingElementAdded;

    public event EventHandler<DrawingElementEventArgs> DrawingElementRemoved;

    public event EventHandler<DrawingElementEventArgs> PopupMenuRequested;

    public event EventHandler<DrawingElementEventArgs> DoubleClick;

    #endregion

    protected override void ElementChanged(DrawingElement drawingElement)
    {
      RaiseDrawingElementChanged(drawingElement);
    }

    protected override void ElementRemoved(DrawingElement drawingElement)
    {
      RaiseDrawingElementRemoved(drawingElement);
    }

    protected override void ElementAdded(DrawingElement drawingElement)
    {
      RaiseDrawingElementAdded(drawingElement);
    }

    /// <summary>
    /// The inherited request handling runs first, so subscribers are notified only after it
    /// returns.
    /// </summary>
    protected override void RequestPopupMenu(DrawingElement drawingElement)
    {
      base.RequestPopupMenu(drawingElement);
      RaisePopupMenuRequestedEvent(drawingElement);
    }

    protected override void RequestDoubleClick(DrawingElement drawingElement)
    {
      base.RequestDoubleClick(drawingElement);
      RaiseDoubleClickEvent(drawingElement);
    }

    /// <summary>
    /// Each raiser checks for subscribers because invoking a null delegate would throw, and it
    /// wraps the element in a fresh event-args object on every call.
    /// </summary>
    void RaiseDrawingElementChanged(DrawingElement drawingElement)
    {
      if(DrawingElementChanged != null)
      {
        DrawingElementChanged(this, new DrawingElementEventArgs(drawingElement));
      }
    }

    void RaiseDrawingElementRemoved(DrawingElement drawingElement)
    {
      if(DrawingElementRemoved != null)
      {
        DrawingElementRemoved(this, new DrawingElementEventArgs(drawingElement));
      }
    }

    void RaiseDrawingElementAdded(DrawingElement drawingElement)
    {
      if(DrawingElementAdded != null)
      {
        DrawingElementAdded(this, new DrawingElementEventArgs(drawingElement));
      }
    }


    void RaisePopupMenuRequestedEvent(DrawingElement drawingElement)
    {
      if(PopupMenuRequested != null)
      {
        PopupMenuRequested(this, new DrawingElementEventArgs(drawingElement));
      }
    }

    void RaiseDoubleClickEvent(DrawingElement drawingElement)
    {
      if(DoubleClick != null)
      {
        DoubleClick(this, new DrawingElementEventArgs(drawingElement));
      }
    }

    #region Fields

    bool _IsDrawing;
    Control _DrawingControl;

    DrawingAreaController _controller;

    #endregion
  }
}
