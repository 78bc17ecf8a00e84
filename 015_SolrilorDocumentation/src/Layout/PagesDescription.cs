/*
 * Plain settings objects that describe a paper layout. They are read and written as a whole
 * through public properties. PaperViewDescription holds the printer, global paper, grid, zoom and
 * view options, plus a list of DesignPageDescription pages. Each page lists its resizable elements
 * (ResizableDescription with an ElementViewInfo) and its drawn shapes (ShapeDescription with
 * points, colour and thickness). These types hold no logic beyond their field defaults, so each
 * default here is the starting value of a newly created layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using Solrilor.Utils.GDI;
using Solrilor.Utils;

namespace Solrilor.Documentation.Layout
{
	/// <summary>
	/// One page of the layout. Both flags default to true, and both lists start empty rather than
	/// null.
	/// </summary>
	public class DesignPageDescription
	{
		private bool _landscape = true;
		public bool Landscape
		{
			get
			{
				return _landscape;
			}

			set
			{
				_landscape = value;
			}
		}

		private bool _printOnlyOnSameLayout = true;
		public bool PrintOnlyOnSameLayout
		{
			get
			{
				return _printOnlyOnSameLayout;
			}

			set
			{
				_printOnlyOnSameLayout = value;
			}
		}
		private List<ResizableDescription> _resizableItems = new List<ResizableDescription>();
		public List<ResizableDescription> ResizableItems
		{
			get
			{
				return _resizableItems;
			}

			set
			{
				_resizableItems = value;
			}
		}

		private List<ShapeDescription> _shapeItems = new List<ShapeDescription>();
		public List<ShapeDescription> ShapeItems {
			get { return _shapeItems; }
			set { _shapeItems = value; }
		}
	}

	public class PaperSettings
	{
		System.Drawing.Printing.Margins _pageMargins = new System.Drawing.Printing.Margins(50, 50, 50, 50);
		public PaperSettings() { }

		public System.Drawing.Printing.Margins Margins
		{
			get
			{
				return _pageMargins;
			}
			set
			{
				_pageMargins = value;
			}
		}

		/// <summary>
		/// Width 297 and height 210 put the long side horizontal, which matches Landscape
		/// defaulting to true below.
		/// </summary>
		SizeF _size = new SizeF(297, 210);//A4
		public SizeF Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		PaperKind _paperKind = PaperKind.A4;
		public System.Drawing.Printing.PaperKind PaperKind
		{
			get
			{
				return _paperKind;
			}
			set
			{
				_paperKind = value;
			}
		}

		private bool _landscape = true;
		public bool Landscape
		{
			get
			{
				return _landscape;
			}

			set
			{
				_landscape = value;
			}
		}
	}
	public class PaperViewDescription
	{
		/// <summary>
		/// Taken from a new PrinterSettings, so each new description starts with the system's
		/// default printer name at the moment it is constructed.
		/// </summary>
		private string _printerName = new System.Drawing.Printing.PrinterSettings().PrinterName;
		public string PrinterName
		{
			get
			{
				return _printerName;
			}
			set
			{
				_printerName = value;
			}
		}

		private PaperSettings _globalPaperSettings = new PaperSettings();
		public PaperSettings GlobalPaperSettings
		{
			get
			{
				return _globalPaperSettings;
			}
			set
			{
				_globalPaperSettings = value;
			}
		}

		PaperSource _paperSource = new System.Drawing.Printing.PaperSource();
		public System.Drawing.Printing.PaperSource PaperSource
		{
			get
			{
				return _paperSource;
			}
			set
			{
				_paperSource = value;
			}
		}

		private List<DesignPageDescription> _paperDescription = new List<DesignPageDescription>();
		public List<DesignPageDescription> PaperDescription
		{
			get
			{
				return _paperDescription;
			}
			set
			{
				_paperDescription = value;
			}
		}

		private Unit _globalUnit = Utils.GDI.Unit.Millimetre;
		public Unit GlobalUnit
		{
			get { return _globalUnit; }
			set { _globalUnit = value; }
		}

		/// <summary>
		/// Has no initializer, so GridWidth keeps the type's default until it is set.
		/// </summary>
		private UnitScalar _gridWidth;

		public UnitScalar GridWidth
		{
			get { return _gridWidth; }
			set { _gridWidth = value; }
		}

		private bool _showGrid = true;
		public bool ShowGrid
		{
			get { return _showGrid; }
			set { _showGrid = value; }
		}

		private bool _drawFullGrid = true;
		public bool DrawFullGrid
		{
			get { return _drawFullGrid; }
			set { _drawFullGrid = value; }
		}

		private bool _enableSnapping = true;
		public bool EnableSnapping
		{
			get { return _enableSnapping; }
			set { _enableSnapping = value; }
		}

		/// <summary>
		/// Stored as a plain float with no range check. The default is 75.
		/// </summary>
		private float _zoomingLevel = 75;
		public float ZoomingLevel
		{
			get
			{
				return _zoomingLevel;
			}
			set
			{
				_zoomingLevel = value;
			}
		}

		/// <summary>
		/// Stored as a raw int, and this type puts no limit on its value.
		/// </summary>
		private int _viewType;
		public int ViewType
		{
			get { return _viewType; }
			set { _viewType = value; }
		}

		public bool IsPropertiesExpanded { get; set; } = true;
		/// <summary>
		/// Defaults to 0.8, and the class applies no range check.
		/// </summary>
		public double PropertiesSplitterDistance { get; set; } = 0.8;

		private bool _printPaperMargin;
		public bool PrintPaperMargin
		{
			get
			{
				return _printPaperMargin;
			}
			set
			{
				_printPaperMargin = value;
			}
		}

		private bool _isDesignMode = true;
		public bool IsDesignMode
		{
			get { return _isDesignMode; }
			set { _isDesignMode = value; }
		}

		private bool _moreCurveDetails;

		public bool MoreCurveDetails
		{
			get
			{
				return _moreCurveDetails;
			}
			set
			{
				_moreCurveDetails = value;
			}
		}
	}

	/// <summary>
	/// Stores all identifying information about resizable element.
	/// This is an intermediate class.
	/// </summary>
	public class ResizableDescription
	{
		private float _xPos;
		private float _yPos;
		private float _width;
		private float _height;
		private ElementViewInfo _viewInfo;
		private bool _enableBorder;
		private string _additionalInfo;

		/// <summary>
		/// Leaves every field at its default, so ViewInfo, AdditionalInfo and Identifier start null
		/// and the position and size start at zero.
		/// </summary>
		public ResizableDescription()
		{

		}

		/// <summary>
		/// Sets only position and size. ViewInfo, the border flag and the strings keep their
		/// defaults.
		/// </summary>
		public ResizableDescription(float xPos, float yPos, float width, float height)
		{
			this._xPos = xPos;
			this._yPos = yPos;
			this._width = width;
			this._height = height;
		}

		public float XPos
		{
			get
			{
				return _xPos;
			}

			set
			{
				_xPos = value;
			}
		}

		public float YPos
		{
			get
			{
				return _yPos;
			}

			set
			{
				_yPos = value;
			}
		}

		public float Width
		{
			get
			{
				return _width;
			}

			set
			{
				_width = value;
			}
		}

		public float Height
		{
			get
			{
				return _height;
			}

			set
			{
				_height = value;
			}
		}

		public ElementViewInfo ViewInfo
		{
			get
			{
				return _viewInfo;
			}

			set
			{
				_viewInfo = value;
			}
		}

		public bool EnableBorder
		{
			get
			{
				return _enableBorder;
			}

			set
			{
				_enableBorder = value;
			}
		}

		public string AdditionalInfo
		{
			get
			{
				return _additionalInfo;
			}

			set
			{
				_additionalInfo = value;
			}
		}

		private string _identifier;
		public string Identifier
		{
			get
			{
				return _identifier;
			}

			set
			{
				_identifier = value;
			}
		}
	}

	public class ShapeDescription
	{
	    /// <summary>
	    /// Field initializers run before this body, so the -1 given to _color is overwritten and a
	    /// new description starts with opaque black stored as an ARGB integer.
	    /// </summary>
	    public ShapeDescription()
	    {
	        Color = System.Drawing.Color.Black.ToArgb();
        }

        /// <summary>
        /// Points start as an empty list, not null.
        /// </summary>
        private List<UnitPoint> _points = new List<UnitPoint>();
		public List<UnitPoint> Points {
			get { return _points; }
			set { _points = value; }
		}

		private string _fullName;
		public string FullName {
			get { return _fullName; }
			set { _fullName = value; }
		}

		private Int32 _color = -1;
		public Int32 Color {
			get { return _color; }
			set { _color = value; }
		}

		/// <summary>
		/// The default thickness is 1, and no unit is recorded with it.
		/// </summary>
		private float _lineThickness = 1f;
		public float LineThickness {
			get { return _lineThickness; }
			set { _lineThickness = value; }
		}
	}
}
