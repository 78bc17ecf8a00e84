/*
 * Adapters that show selected layout elements and shapes in a property grid. The Localized
 * attributes tag each property with a category and display key from ResDocPlugin, and
 * Browsable(false) hides the plumbing properties. Each wrapper forwards reads and writes to the
 * object it wraps and then triggers a repaint. That repaint covers only the one control, or every
 * paper through PaperView.RefreshPapers for page templates and waveform displays.
 * SelectionPropertyWrapper covers resizable selections and is specialized for images, page
 * templates, text and waveforms. ShapePropertyWrapper covers drawn shapes and is specialized for
 * lines and rectangles.
 */
using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Solrilor.Documentation.PropertyWrappers
{
	public class ImagePropertyWrapper : SelectionPropertyWrapper
	{
		private ImageElement _imageElement;
		public ImagePropertyWrapper(PaperView paperView, ResizableSelection control) :
			base(paperView, control)
		{
			// The as cast leaves _imageElement null when the child control is not an ImageElement,
			// and both AspectRatio accessors then dereference that null.
			_imageElement = control.ChildControl as ImageElement;
		}

		[LocalizedCategory(typeof(ResDocPlugin), "View")]
		[LocalizedDisplay(typeof(ResDocPlugin), "AspectRatio")]
		public bool AspectRatio
		{
			get
			{
				return _imageElement.AspectRatio;
			}
			set
			{
				_imageElement.AspectRatio = value;
				_imageElement.Refresh();
			}
		}

	}

	/// <summary>
	/// Needs the shape's Points to hold at least two entries, because Point1 and Point2 index 0 and
	/// 1 directly.
	/// </summary>
	public class LinePropertyWrapper : ShapePropertyWrapper
	{
		private LineShape _lineShape;

		public LinePropertyWrapper(LineShape lineShape) : base(lineShape)
		{
			_lineShape = lineShape;
		}

		[Browsable(true)]
		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		public UnitPoint Point1
		{
			get
			{
				return _lineShape.Points[0];
			}

			set
			{
				// Replaces the stored point and redraws. No PropertyChanged is raised for this
				// property.
				_lineShape.Points[0] = value;
				_lineShape.Refresh();
			}
		}

		[Browsable(true)]
		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		public UnitPoint Point2
		{
			get
			{
				return _lineShape.Points[1];
			}

			set
			{
				_lineShape.Points[1] = value;
				_lineShape.Refresh();
			}
		}
	}

	public class PageTemplatePropertyWrapper : SelectionPropertyWrapper
	{
		private PageTemplateElement _element;

		public PageTemplatePropertyWrapper(PaperView paperView, ResizableSelection selection) :
			base(paperView, selection)
		{
			// This is a direct cast, so construction throws InvalidCastException when the
			// selection's child is not a PageTemplateElement.
			_element = (PageTemplateElement)selection.ChildControl;
		}
		[LocalizedCategory(typeof(ResDocPlugin), "Printing")]
		[LocalizedDisplay(typeof(ResDocPlugin), "PrintOnSameLayout")]
		public bool PrintOnlyOnSameLayout
		{
			get
			{
				return _element.PrintOnlyOnSamePageLayout;
			}
			set
			{
				// Only the element's flag changes, and no refresh is triggered.
				_element.PrintOnlyOnSamePageLayout = value;
			}
		}

	}

	public class PaperPropertyWrapper
	{
		private PaperView _paperView;

		private PaperControl _paperControl;

		[Browsable(false)]
		public PaperControl PaperControl
		{
			get
			{
				return _paperControl;
			}
		}

		public PaperPropertyWrapper(PaperView paperView, PaperControl paperControl)
		{
			_paperView = paperView;
			_paperControl = paperControl;
		}

		[LocalizedCategory(typeof(ResDocPlugin), "View")]
		[LocalizedDisplay(typeof(ResDocPlugin), "Landscape")]
		public bool Landscape
		{
			get
			{
				return _paperControl.Landscape;
			}
			set
			{
				_paperControl.Landscape = value;
			}

		}
	}

	/// <summary>
	/// Expects four points built the way SetLocation builds them: P0 is the origin corner, P1 is P0
	/// moved by the width in X, P2 is P0 moved by the height in Y, and P3 is the opposite corner.
	/// </summary>
	public class RectanglePropertyWrapper : ShapePropertyWrapper
	{
		private RectangleShape _rectShape;
		public RectanglePropertyWrapper(RectangleShape rectShape) :
			base(rectShape)
		{
			_rectShape = rectShape;
		}

		[Browsable(true)]
		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		public UnitPoint Location
		{
			get
			{
				return _rectShape.Points[0];
			}

			set
			{
				// Size is read before P0 moves, because Size is computed from P0. Rebuilding the
				// other corners from the saved size keeps the dimensions. Example: P0 (10,10), P1
				// (40,10) and P2 (10,30) give 30 by 20. Moving P0 to (0,5) then yields P1 (30,5),
				// P2 (0,25) and P3 (30,25).
				UnitSize size = Size;
				_rectShape.Points[0] = value;
				SetLocation(size);
				_rectShape.Refresh();
			}
		}

		[Browsable(true)]
		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		public UnitSize Size
		{
			get
			{
				// Abs keeps the size positive even when P1 lies at a smaller X or P2 at a smaller
				// Y than P0. The result takes P0's unit.
				float width = Math.Abs(_rectShape.Points[1].X - _rectShape.Points[0].X);
				float height = Math.Abs(_rectShape.Points[2].Y - _rectShape.Points[0].Y);
				return new UnitSize(width, height, _rectShape.Points[0].Unit);
			}

			set
			{
				// Keeps P0 fixed and rebuilds P1 to P3 from it, so resizing grows toward larger X
				// and Y.
				SetLocation(value);
				_rectShape.Refresh();
			}
		}

		/// <summary>
		/// Adds the size to P0 without converting units, so the size values are taken to be in P0's
		/// unit.
		/// </summary>
		private void SetLocation(UnitSize size)
		{
			UnitPoint p0 = _rectShape.Points[0];
			UnitPoint p1 = new UnitPoint(p0.X + size.Width, p0.Y, p0.Unit);
			UnitPoint p2 = new UnitPoint(p0.X, p0.Y + size.Height, p0.Unit);
			UnitPoint p3 = new UnitPoint(p0.X + size.Width, p0.Y + size.Height, p0.Unit);
			_rectShape.Points[1] = p1;
			_rectShape.Points[2] = p2;
			_rectShape.Points[3] = p3;
		}
	}

	public class TextPropertyWrapper : SelectionPropertyWrapper
	{
		private TextEditorElement _textEditor;

		/// <summary>
		/// The text editor is passed in separately, not taken from the selection's child control.
		/// </summary>
		public TextPropertyWrapper(PaperView paperView, ResizableSelection control, TextEditorElement txtEditoElement) :
			base(paperView, control)
		{
			_textEditor = txtEditoElement;
		}
		[Browsable(false)]
		public TextEditorElement TextEditor
		{
			get
			{
				return _textEditor;
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "Formatting")]
		[LocalizedDisplay(typeof(ResDocPlugin), "NumberFormatting")]
		public NumberFormattingMode NumberFormatting
		{
			get
			{
				return _textEditor.NumberFormatting;
			}
			set
			{
				_textEditor.NumberFormatting = value;
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "Formatting")]
		[LocalizedDisplay(typeof(ResDocPlugin), "NumberOfDigits")]
		public int NumberOfDigits
		{
			get
			{
				return _textEditor.NumberOfDigits;
			}
			set
			{
				_textEditor.NumberOfDigits = value;
			}
		}

	}

	public class SelectionPropertyWrapper : INotifyPropertyChanged
	{

		private PaperView _paperView;
		private ResizableSelection _resizableControl;
		private ResizableInfo _infos;
		private Design.Snapping _snapping;

		/// <summary>
		/// Looks up the ElementInfoContainer and Snapping services through the paper view's service
		/// locator. Title and EnableBorder treat a null result from GetResizableInfo as having no
		/// info.
		/// </summary>
		public SelectionPropertyWrapper(PaperView paperView, ResizableSelection control)
		{
			_paperView = paperView;
			_resizableControl = control;
			var infoContainer = (ElementInfoContainer)paperView.ServiceLocator.GetService(typeof(ElementInfoContainer));
			_snapping = (Design.Snapping)paperView.ServiceLocator.GetService(typeof(Design.Snapping));

			_infos = infoContainer.GetResizableInfo(_resizableControl);
		}

		[Browsable(false)]
		public PaperView PaperView => _paperView;

		[Browsable(false)]
		public ResizableSelection ResizableItem
		{
			get
			{
				return _resizableControl;
			}
		}
		[Browsable(false)]
		public Control ChildControl
		{
			get
			{
				return _resizableControl.ChildControl;
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "Global")]
		[LocalizedDisplay(typeof(ResDocPlugin), "Title")]
		public string Title
		{
			get
			{
				// With no info, the title reads as empty and writes are dropped.
				if (_infos == null)
				{
					return "";
				}

				return _infos.Identifier;
			}
			set
			{
				if (_infos != null)
				{
					_infos.Identifier = value;
				}
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		[LocalizedDisplay(typeof(ResDocPlugin), "XPos")]
		public float XPos
		{
			get
			{
				return _resizableControl.Position.X;
			}
			set
			{
				// Position is changed in place, then the display refreshes before listeners are
				// told, so they read the updated layout.
				_resizableControl.Position.X = value;
				Refresh();
				RaisePropertyChanged("XPos");
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		[LocalizedDisplay(typeof(ResDocPlugin), "YPos")]
		public float YPos
		{
			get
			{
				return _resizableControl.Position.Y;
			}
			set
			{
				_resizableControl.Position.Y = value;
				Refresh();
				RaisePropertyChanged("YPos");
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		[LocalizedDisplay(typeof(ResDocPlugin), "Width")]
		public float Width
		{
			get
			{
				return _resizableControl.Position.Width;
			}
			set
			{
				_resizableControl.Position.Width = value;
				Refresh();
				RaisePropertyChanged("Width");
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "LocationAndSize")]
		[LocalizedDisplay(typeof(ResDocPlugin), "Height")]
		public float Height
		{
			get
			{
				return _resizableControl.Position.Height;
			}
			set
			{
				_resizableControl.Position.Height = value;
				Refresh();
				RaisePropertyChanged("Height");
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "View")]
		[LocalizedDisplay(typeof(ResDocPlugin), "EnableBorder")]
		public bool EnableBorder
		{
			get
			{
				if (_infos == null)
				{
					return false;
				}

				return _infos.EnableBorder;
			}
			set
			{
				if (_infos != null)
				{
					_infos.EnableBorder = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Refreshes every paper, not just this control, when the selection wraps a page template
		/// or sits inside one.
		/// </summary>
		private void Refresh()
		{
			if (_resizableControl.Parent is PageTemplateElement || _resizableControl.ChildControl is PageTemplateElement)
			{
				PaperView.RefreshPapers();
				return;
			}
			_resizableControl.Refresh();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			// Copies the delegate to a local first, so an unsubscribe between the null check and
			// the call cannot cause a null invocation.
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	public class ShapePropertyWrapper
	{
		private IShape _shape;
		[Browsable(false)]
		public IShape Shape
		{
			get { return _shape; }
		}
		public ShapePropertyWrapper(IShape shape)
		{
			_shape = shape;
		}


		[LocalizedCategory(typeof(ResDocPlugin), "Shape")]
		[LocalizedDisplay(typeof(ResDocPlugin), "Color")]
		public Color Color
		{
			get { return _shape.Color; }
			set
			{
				_shape.Color = value;
				_shape.Refresh();
				RaisePropertyChanged("Color");
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "Shape")]
		[LocalizedDisplay(typeof(ResDocPlugin), "LineThickness")]
		public float LineThickness
		{
			get { return _shape.LineThickness.Value; }
			set
			{
				// Changes Value on the existing LineThickness object and keeps whatever unit it
				// already has.
				_shape.LineThickness.Value = value;
				_shape.Refresh();
				RaisePropertyChanged("LineThickness");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	public class WaveformDisplayPropertyWrapper : SelectionPropertyWrapper
	{
		private WaveformDisplayInfo _info;

		public WaveformDisplayPropertyWrapper(PaperView paperView, ResizableSelection control, WaveformDisplayInfo info) :
			base(paperView, control)
		{
			_info = info;
		}

		/// <summary>
		/// Reapplies the split through _info.SetSplitTime only while SplitTime is on, then always
		/// refreshes every paper, so turning splitting off only redraws. While splitting is on, the
		/// child control must be a WaveformDisplay or the cast throws.
		/// </summary>
		private void InvalidateWaveformDisplay()
		{
			if (SplitTime)
			{
				WaveformDisplay display = (WaveformDisplay)ResizableItem.ChildControl;
				_info.SetSplitTime(display);
			}
			PaperView.RefreshPapers();
		}

		[LocalizedCategory(typeof(ResDocPlugin), "WaveformDisplay")]
		[LocalizedDisplay(typeof(ResDocPlugin), "SplitTime")]
		public bool SplitTime
		{
			get
			{
				return _info.SplitTime;
			}
			set
			{
				// Returns early when the value is unchanged, so a redundant set causes no repaint.
				if (_info.SplitTime == value) return;
				_info.SplitTime = value;
				
				InvalidateWaveformDisplay();
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "WaveformDisplay")]
		[LocalizedDisplay(typeof(ResDocPlugin), "SplitInterval")]
		public double SplitInterval
		{
			get
			{
				return _info.SplitInterval;
			}
			set
			{
				// There is no equality check here, so every assignment refreshes all papers, even
				// when the value is the same.
				_info.SplitInterval = value;
				InvalidateWaveformDisplay();
			}
		}

		[LocalizedCategory(typeof(ResDocPlugin), "WaveformDisplay")]
		[LocalizedDisplay(typeof(ResDocPlugin), "StartTime")]
		public double StartTime
		{
			get
			{
				return _info.StartTime;
			}
			set
			{
				_info.StartTime = value;
				InvalidateWaveformDisplay();
			}
		}
	}
}
