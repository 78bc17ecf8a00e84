namespace Solrilor.Controls.Containers
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using Solrilor.Utils;
	using Solrilor.Utils.GDI;

	/// <summary>
	/// Represents a control that looks like an expander, where you can put other <see cref="Control"/>
	/// into its <see cref="ContentPanel"/> content, and this expander
	/// can be expanded or not.
	/// </summary>
	[Designer(typeof(ExpanderDesigner))]
	public class Expander : Control
	{
		# region Private Members

		/// <summary>
		/// These fields hold the expanded size to restore after collapsing. Zero means nothing has
		/// been recorded yet.
		/// </summary>
		private int _cachedWidth;
		private int _cachedHeight;
		private ContentPanel _content;
		
		// Empty, not null, as Control.Text never is: Mono creates the header window with this text.
		private string _headerText = string.Empty;
		private OrientedTextLabel _header;
		
		private ExpanderDirection _direction;
		
		private bool _enableContentWindow;
		private SlidingWindow _contentWindow = new SlidingWindow();

		private readonly TableLayoutPanel _tlpExpander = new TableLayoutPanel();
		private bool _isExpanded = true;
		
		#endregion
		
		# region Private Methods
		
		void _contentWindow_PopupHolderClosing(object sender, EventArgs e)
		{
			// Keeps IsExpanded in step when the popup window closes itself.
			IsExpanded = false;
		}
		
		void _content_Resize(object sender, EventArgs e)
		{
			DoLayout();
		}

		void Expander_SizeChanged(object sender, EventArgs e)
		{
			// Recorded only while expanded, so the header-only collapsed size never overwrites the
			// size to restore.
			if (IsExpanded)
			{
				_cachedWidth = this.Width;
				_cachedHeight = this.Height;
			}
		}
		
		# endregion
		
		public Expander()
		{
			SizeChanged += new EventHandler(Expander_SizeChanged);
			
			// Table
			_tlpExpander.Dock = DockStyle.Fill;
			_tlpExpander.ColumnCount = 2;
			_tlpExpander.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			_tlpExpander.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			_tlpExpander.RowCount = 2;
			_tlpExpander.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			_tlpExpander.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			_tlpExpander.Margin = new Padding(0);			
			this.Controls.Add(_tlpExpander);
			
			// Header
			Header = CreateLabelHeader(this, Text, SystemColors.ScrollBar);
			// Header must exist before this line, because HeaderBackColor reads and writes Header
			// directly.
			HeaderBackColor = SystemColors.ScrollBar;

			// Content
			Content = new ContentPanel();
			Content.Margin = new Padding(0);
			Content.BorderStyle = BorderStyle.FixedSingle;
			
			// Content window
			_contentWindow.HideWindowOnFocusLost = true;
			_contentWindow.PopupHolderClosing += new EventHandler(_contentWindow_PopupHolderClosing);
			_contentWindow.IgnoreControls.Add(this);
			_contentWindow.ShowInTaskbar = false;
		}
		
		/// <summary>
		/// Gets a value indicating whether the container control
		/// scales its child controls when its <see cref="Control.ScaleControl(SizeF ,BoundsSpecified)"/> is called.
		/// </summary>
		protected override bool ScaleChildren
		{
			get { return false; }
		}
				
		/// <summary>
		/// Gets or sets a value indicating whether the container control
		/// automatically sets the scroll bars on the 'Content' form.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		public bool AutoScroll
		{
			get { return Content.AutoScroll; }
			set
			{
				Content.AutoScroll = value;
				DoLayout();
			}
		}
				
		/// <summary>
		/// Gets or sets a value indicating whether sizeable to the width of the content by this expander.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		public bool AutoSizeOnlyHorizontally
		{
			get
			{
				if (Content == null)
					return false;
				return Content.AutoSizeOnlyHorizontally;
			}
			set
			{
				Content.AutoSizeOnlyHorizontally = value;
				ConfigureTable();
				DoLayout();

			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether sizeable to the height of the content by this expander.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		public bool AutoSizeOnlyVertically
		{
			get
			{
				if (Content == null)
					return false;
				return Content.AutoSizeOnlyVertically;
			}
			set
			{
				Content.AutoSizeOnlyVertically = value;
				ConfigureTable();
				DoLayout();
			}
		}		
		
		/// <summary>
		/// Gets or sets a value the size of the <see cref="SlidingWindow"/>,
		/// which will contain the content panel.
		/// </summary>
		[Browsable(true)]
		public Size ContentWindowSize
		{
			get { return _contentWindow.Size; }
			set
			{
				_contentWindow.Width = value.Width;
				_contentWindow.Height = value.Height;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this expander is expanded or not.
		/// </summary>
		[DefaultValue(true)]
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (_isExpanded == value)
					return;

				// Expand or Collapse switches the table styles before its layout runs, so that
				// pass already sees the new state.
				if (value)
					Expand();
				else
					Collapse();
			}
		}
				
		/// <summary>
		/// Gets or sets the content of this expander.
		/// </summary>
		[Category("Appearance"),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		 Browsable(false)]
		public ContentPanel Content
		{
			get { return _content; }
			private set
			{
				// The old panel is detached and unsubscribed before replacement so it no longer
				// triggers layout. The new value must not be null, because ArrangeContent and the
				// subscription dereference it.
				if (_content != null)
				{
					_tlpExpander.Controls.Remove(_content);
					_content.Resize -= new EventHandler(_content_Resize);
				}
				
				_content = value;
				ArrangeContent();
				
				_content.Resize += new EventHandler(_content_Resize);
			}
		}

		/// <inheritdoc />
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// Update header back color
				Header.BackColor = value;
			}
		}		
		
		/// <summary>
		/// Gets or sets the text associated with the control.
		/// </summary>
		[Localizable(true)]
		public override string Text
		{
			get { return _headerText; }
			set
			{
				_headerText = value;
				
				// Header is still null until the constructor creates it.
				if (Header != null)
					Header.Text = _headerText;
			}
		}
		
		private Font _headerFont = new Font("Arial", 10, FontStyle.Bold);
		/// <summary>
		/// Gets or sets the font for the 'Header' of this expander.
		/// </summary>
		[Browsable(true)]
		public Font HeaderFont
		{
			get { return _headerFont; }
			set
			{
				_headerFont = value;
				Header.Font = _headerFont;
				Header.Refresh();
			}
		}
		
		/// <summary>
		/// Gets or sets the foreground color of the 'Header'.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("255, 0, 0, 0")]
		public Color HeaderForeColor
		{
			get { return Header.ForeColor; }
			set { Header.ForeColor = value; }
		}

		/// <summary>
		/// Gets or sets the background color of the 'Header'.
		/// </summary>
		[Browsable(true)]
		public Color HeaderBackColor
		{
			get { return Header.BackColor; }
			set { Header.BackColor = value; }
		}		
		
		/// <summary>
		/// Gets or sets the header for this expander
		/// that is represented by <see cref="OrientedTextLabel"/>.
		/// </summary>
		[Browsable(false)]
		public OrientedTextLabel Header
		{
			get { return _header; }
			private set
			{
				if (_header != null)
					_tlpExpander.Controls.Remove(_header);
				
				_header = value;
				
				ArrangeHeader();
			}
		}

		/// <summary>
		/// Gets or sets the direction in which the header/content must be displayed.
		/// </summary>
		[DefaultValue(ExpanderDirection.Top)]
		public ExpanderDirection Direction
		{
			get { return _direction; }
			set
			{
				if (_direction == value)
					return;
				
				_direction = value;
				// The header is rebuilt because its rotation, arrow images and image alignment all
				// depend on Direction. The content is then moved to the cell that matches the new
				// direction.
				Header = CreateLabelHeader(this, Text, HeaderBackColor);
				ArrangeContent();
			}
		}

		/// <summary>
		/// Gets or sets whether the content panel will have window animation or not.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		public bool EnableContentWindowAnimation
		{
			get { return _contentWindow.EnableAnimation; }
			set { _contentWindow.EnableAnimation = value; }
		}
		
		/// <summary>
		/// Gets or sets whether the content panel will be shown as a window.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		public bool EnableContentWindow
		{
			get { return _enableContentWindow; }
			set
			{
				if (_enableContentWindow == value)
					return;
				
				_enableContentWindow = value;
				// In the designer the content stays inline and expanded, so it remains editable on
				// the design surface.
				if (DesignMode)
				{
					IsExpanded = true;
					ArrangeLayout();
					return;
				}
				
				if (_enableContentWindow)
				{
					// Detached from the table before it is docked into the popup window. The
					// expander then collapses to its header.
					RemoveContentPanel();
					Content.Dock = DockStyle.Fill;
					_contentWindow.Controls.Add(Content);
					IsExpanded = false;
				}
				else
				{
					_contentWindow.Controls.Remove(Content);
					AddContentPanel();
				}
				
				ConfigureTable();
			}
		}
		
		/// <summary>
		/// Occurs when this expander is expanded or collapsed.
		/// </summary>
		public event EventHandler StateChanged;
		
		/// <summary>
		/// Occurs when this expander is expanding or collapsing
		/// and its behavior can be managed.
		/// </summary>
		public event CancelEventHandler StateChanging;
		
		/// <summary>
		/// Scales the content window size of this control.
		/// </summary>
		/// <param name="factor">  </param>
		/// <param name="specified">  </param>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			switch (this.Direction)
			{
				case ExpanderDirection.Top:
				case ExpanderDirection.Bottom:
				{
					// Only the axis the window opens along is scaled, because Expand overwrites
					// the other axis from the header. Ceiling rounds partial pixels up; for
					// example, 150 × 1.25 = 187.5 becomes 188.
					ContentWindowSize = new Size(ContentWindowSize.Width, (int)Math.Ceiling(ContentWindowSize.Height * factor.Height ));
					break;					
				}
					
				case ExpanderDirection.Left:
				case ExpanderDirection.Right:
				{
					ContentWindowSize = new Size((int)Math.Ceiling(ContentWindowSize.Width * factor.Width), ContentWindowSize.Height);
					break;					
				}				
			}
		}
		
		/// <summary>
		/// Arranges the control and its child controls.
		/// It avoids white-space SetBounds glitches.
		/// </summary>
		void DoLayout()
		{
			// The parent is laid out first so that docking or anchoring in the parent settles
			// before this control lays out its own table.
			if (Parent != null)
				Parent.PerformLayout(this, "Bounds");
			PerformLayout(this, "Bounds");

			switch (this.Direction)
			{
				case ExpanderDirection.Top:
				case ExpanderDirection.Bottom:
					int width = Width;
					// Shrinking by one pixel and then restoring forces a real bounds change, so
					// SetBoundsCore and the layout run again even when the size would otherwise be
					// unchanged. The unchecked block makes the subtraction wrap instead of
					// throwing in a checked build.
					unchecked{ Width -= 1; }
					Width = width;
					break;
					
				case ExpanderDirection.Left:
				case ExpanderDirection.Right:
					int height = Height;
					unchecked{ Height -= 1; }
					Height = height;
					break;			
			}
		}
		
		
		/// <inheritdoc/>
		public override Size GetPreferredSize(Size proposedSize)
		{
			if (IsExpanded)
			{
				// Only the auto-sized axis adds the header size. The other axis keeps the current
				// Width or Height.
				if (AutoSizeOnlyHorizontally)
				{
					Size contentPreferredSize = Content.GetPreferredSize(proposedSize);
					proposedSize = new Size(contentPreferredSize.Width + Header.Width,
					                       Height);
					return proposedSize;
				}
				if (AutoSizeOnlyVertically)
				{
					Size contentPreferredSize = Content.GetPreferredSize(proposedSize);
					proposedSize = new Size(Width, contentPreferredSize.Height + Header.Height);
					return proposedSize;
				}
			}
			return base.GetPreferredSize(proposedSize);
		}
		
		private Size GetContentSize(int width, int height)
		{
			switch (this.Direction)
			{
				case ExpanderDirection.Top:
				case ExpanderDirection.Bottom:
					// Subtracts the header thickness along the header axis. For example, a Top
					// expander of 200x150 with a 20-pixel header leaves 200x130 for the content.
					height -= Header.Height;
					break;
					
				case ExpanderDirection.Left:
				case ExpanderDirection.Right:
					width -= Header.Width;
					break;
			}
			
			return new Size(width, height);
		}
		
		/// <inheritdoc/>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Width is always derived from the content and header here, so a width passed in by
			// the caller is ignored. When collapsed outside the designer, the content size stays
			// Size.Empty and the width collapses to the header width. For example, content
			// preferring 200 plus a header 24 wide gives 224.
			if (AutoSizeOnlyHorizontally)
			{
				Size contentPreferredSize = Size.Empty;
				if (DesignMode || IsExpanded)
				{
					contentPreferredSize = Content.GetPreferredSize(GetContentSize(width, height));
				}
				width = contentPreferredSize.Width + Header.Width;
				specified |= BoundsSpecified.Width;
			}
			else if (AutoSizeOnlyVertically)
			{
				Size contentPreferredSize = Size.Empty;
				if (DesignMode || IsExpanded)
				{
					contentPreferredSize = Content.GetPreferredSize(GetContentSize(width, height));
				}
				height = contentPreferredSize.Height + Header.Height;
				specified |= BoundsSpecified.Height;
			}
			else if (!DesignMode)
			{
				// Only the header strip shows, so the axis the content grows along is pinned to
				// the header thickness. For example, a Top expander with a 20-pixel header becomes
				// 20 high.
				if (EnableContentWindow || !IsExpanded)
				{
					switch (this.Direction)
					{
						case ExpanderDirection.Top:
						case ExpanderDirection.Bottom:
							height = Header.Height;
							specified |= BoundsSpecified.Height;
							break;
						
						case ExpanderDirection.Left:
						case ExpanderDirection.Right:
							width = Header.Width;
							specified |= BoundsSpecified.Width;
							break;
					}
				}
				else if (Content != null && _cachedWidth != 0 && _cachedHeight != 0)
				{
					switch (this.Direction)
					{
						case ExpanderDirection.Top:
						case ExpanderDirection.Bottom:
							
							if (Parent != null && Dock == DockStyle.Fill)
								height = Parent.Height;
							else
								height = _cachedHeight;
							specified |= BoundsSpecified.Height;
							break;
						
						case ExpanderDirection.Left:
						case ExpanderDirection.Right:
						
							if (Parent != null && Dock == DockStyle.Fill)
								width = Parent.Width;
							else
								width = _cachedWidth;
							specified |= BoundsSpecified.Width;
							break;
					}
				}
			}
			
			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_tlpExpander.Dispose();
				Header.Dispose();
				Content.Dispose();
			}
				
			base.Dispose(disposing);
		}

		/// <summary>
		/// Removes the content <see cref="ContentPanel"/>.
		/// </summary>
		void RemoveContentPanel()
		{
			if (Content != null)
				_tlpExpander.Controls.Remove(Content);
		}
		
		/// <summary>
		/// Adds the content <see cref="ContentPanel"/>.
		/// </summary>
		void AddContentPanel()
		{
			if (Content != null)
				ArrangeLayout();
		}
		
		/// <summary>
		/// Arranges the header depending on the expander direction.
		/// </summary>
		void ArrangeHeader()
		{
			ArrangeHeader(false);
		}
		
		/// <summary>
		/// Arranges the header depending on the expander direction.
		/// </summary>
		/// <param name="onlyLayout"></param>
		void ArrangeHeader(bool onlyLayout)
		{
			if (Header == null)
				return;
			
			ConfigureTable();
			
			// When onlyLayout is true, the header stays in its current cell and only its spans are
			// reapplied. Top puts the header at cell (0,0) across both columns; Left puts it at
			// (0,0) across both rows.
			if (!onlyLayout)
				_tlpExpander.Controls.Remove(Header);

			Header.Dock = DockStyle.Fill;
			Header.Margin = new Padding(0);
			
			switch (this.Direction)
			{
				case ExpanderDirection.Top:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Header, 0, 0);
					_tlpExpander.SetRowSpan(Header, 1);
					_tlpExpander.SetColumnSpan(Header, 2);
					break;
					
				case ExpanderDirection.Bottom:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Header, 0, 1);
					_tlpExpander.SetRowSpan(Header, 1);
					_tlpExpander.SetColumnSpan(Header, 2);
					break;
					
				case ExpanderDirection.Left:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Header, 0, 0);
					_tlpExpander.SetRowSpan(Header, 2);
					_tlpExpander.SetColumnSpan(Header, 1);
					break;
					
				case ExpanderDirection.Right:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Header, 1, 0);
					_tlpExpander.SetRowSpan(Header, 2);
					_tlpExpander.SetColumnSpan(Header, 1);
					break;
			}
		}

		/// <summary>
		/// Configures the header and content row and column styles,
		/// styling them depending on the direction in which the header and content will be shown.
		/// </summary>
		void ConfigureTable()
		{
			bool isContentWindowEnabled = (!DesignMode && EnableContentWindow);
			
			switch (this.Direction)
			{
				case ExpanderDirection.Top:
					
					// No expand/collapse animation if sizing is AutoSize
					_tlpExpander.RowStyles[0].SizeType =  SizeType.AutoSize;
					_tlpExpander.RowStyles[0].Height = 100;

					// The content row takes 100 percent of the remaining height only while it is
					// expanded and inline. Otherwise it auto-sizes to the hidden or moved content,
					// which lets the table shrink to the header row.
					_tlpExpander.RowStyles[1].SizeType = ((AutoSizeOnlyVertically || isContentWindowEnabled || !IsExpanded) ? SizeType.AutoSize : SizeType.Percent);
					_tlpExpander.RowStyles[1].Height = 100;

					_tlpExpander.ColumnStyles[0].SizeType = AutoSizeOnlyHorizontally ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.ColumnStyles[0].Width = 50;
					_tlpExpander.ColumnStyles[1].SizeType = AutoSizeOnlyHorizontally ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.ColumnStyles[1].Width = 50;
					break;
					
				case ExpanderDirection.Bottom:

					_tlpExpander.RowStyles[0].SizeType = ((AutoSizeOnlyVertically || isContentWindowEnabled || !IsExpanded) ? SizeType.AutoSize : SizeType.Percent);
					_tlpExpander.RowStyles[0].Height = 100;

					// No expand/collapse animation if sizing is AutoSize
					_tlpExpander.RowStyles[1].SizeType = SizeType.AutoSize;
					_tlpExpander.RowStyles[1].Height = 100;

					_tlpExpander.ColumnStyles[0].SizeType = AutoSizeOnlyHorizontally ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.ColumnStyles[0].Width = 50;
					_tlpExpander.ColumnStyles[1].SizeType = AutoSizeOnlyHorizontally ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.ColumnStyles[1].Width = 50;
					break;
					
				case ExpanderDirection.Left:
					_tlpExpander.RowStyles[0].SizeType = AutoSizeOnlyVertically ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.RowStyles[0].Height = 50;
					_tlpExpander.RowStyles[1].SizeType = AutoSizeOnlyVertically ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.RowStyles[1].Height = 50;
					
					// No expand/collapse animation if sizing is AutoSize
					_tlpExpander.ColumnStyles[0].SizeType = SizeType.AutoSize;
					_tlpExpander.ColumnStyles[0].Width = 100;
					_tlpExpander.ColumnStyles[1].SizeType = (AutoSizeOnlyHorizontally || isContentWindowEnabled || !IsExpanded ? SizeType.AutoSize : SizeType.Percent);
					_tlpExpander.ColumnStyles[1].Width = 100;
					break;
					
				case ExpanderDirection.Right:
					_tlpExpander.RowStyles[0].SizeType = AutoSizeOnlyVertically ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.RowStyles[0].Height = 50;
					_tlpExpander.RowStyles[1].SizeType = AutoSizeOnlyVertically ? SizeType.AutoSize : SizeType.Percent;
					_tlpExpander.RowStyles[1].Height = 50;
					_tlpExpander.ColumnStyles[0].SizeType = (AutoSizeOnlyHorizontally || isContentWindowEnabled || !IsExpanded ? SizeType.AutoSize : SizeType.Percent);
					_tlpExpander.ColumnStyles[0].Width = 100;

					// No expand/collapse animation if sizing is AutoSize
					_tlpExpander.ColumnStyles[1].SizeType = SizeType.AutoSize;
					_tlpExpander.ColumnStyles[1].Width = 100;
					break;
			}
		}
		
		/// <summary>
		/// Arranges the content depending on the expander direction.
		/// </summary>
		void ArrangeContent()
		{
			ArrangeContent(false);
		}
		
		/// <summary>
		/// Arranges the content depending on the expander direction.
		/// </summary>
		/// <param name="onlyLayout"></param>
		void ArrangeContent(bool onlyLayout)
		{
			// Content takes the cell opposite the header. For example, Top places it at (0,1) and
			// Left places it at (1,0).
			if (!onlyLayout)
				_tlpExpander.Controls.Remove(Content);
			
			Content.Dock = DockStyle.Fill;
			
			switch (this.Direction)
			{
				case ExpanderDirection.Top:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Content, 0, 1);
					_tlpExpander.SetRowSpan(Content, 1);
					_tlpExpander.SetColumnSpan(Content, 2);
					break;
					
				case ExpanderDirection.Bottom:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Content, 0, 0);
					_tlpExpander.SetRowSpan(Content, 1);
					_tlpExpander.SetColumnSpan(Content, 2);
					break;
					
				case ExpanderDirection.Left:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Content, 1, 0);
					_tlpExpander.SetRowSpan(Content, 2);
					_tlpExpander.SetColumnSpan(Content, 1);
					break;
					
				case ExpanderDirection.Right:
					if (!onlyLayout)
						_tlpExpander.Controls.Add(Content, 0, 0);
					_tlpExpander.SetRowSpan(Content, 2);
					_tlpExpander.SetColumnSpan(Content, 1);
					break;
			}
		}

		/// <summary>
		/// Arranges the content depending on the expander direction.
		/// </summary>
		void ArrangeLayout()
		{
			ArrangeLayout(false);
		}
		
		/// <summary>
		/// Arranges the content depending on the expander direction.
		/// </summary>
		/// <param name="onlyLayout"></param>
		void ArrangeLayout(bool onlyLayout)
		{
			ArrangeHeader(onlyLayout);
			ArrangeContent(onlyLayout);
		}
		
		/// <summary>
		/// Expands this expander.
		/// </summary>
		void Expand()
		{
			if (StateChanging != null)
			{
				CancelEventArgs cancelEventArgs = new CancelEventArgs();
				StateChanging(this, cancelEventArgs);
				if (cancelEventArgs.Cancel)
					return;
			}
			
			_isExpanded = true;
			ConfigureTable();

			Content.Visible = true;
			
			if (EnableContentWindow && !DesignMode)
			{
				// Each direction maps to the opposite AnimationType side.
				switch (this.Direction)
				{
					case ExpanderDirection.Top:
						_contentWindow.AnimationType = AnimationType.Bottom;
						break;
					case ExpanderDirection.Bottom:
						_contentWindow.AnimationType = AnimationType.Top;
						break;
					case ExpanderDirection.Left:
						_contentWindow.AnimationType = AnimationType.Right;
						break;
					case ExpanderDirection.Right:
						_contentWindow.AnimationType = AnimationType.Left;
						break;
				}

				// The popup takes the header's size across the header axis and its configured size
				// along the other. For example, a Top header 300 wide with a window height of 150
				// gives a 300x150 window.
				int width = 0,
					height = 0;
				if(this.Direction == ExpanderDirection.Top || this.Direction == ExpanderDirection.Bottom){
					width = Header.Width;
					height = ContentWindowSize.Height;
				}
				else{

					width = ContentWindowSize.Width;
					height = Header.Height;
				}
				ContentWindowSize = new System.Drawing.Size(width, height);
				
				_contentWindow.Show(Header);
			}
			
			if (StateChanged != null)
				StateChanged(this, null);

			DoLayout();
		}

		/// <summary>
		/// Collapses this expander.
		/// </summary>
		void Collapse()
		{
			// In the designer only the flag and the table change; the content stays inline.
			if (DesignMode)
			{
				_isExpanded = false;
				ConfigureTable();
				return;
			}
			
			if (StateChanging != null)
			{
				CancelEventArgs cancelEventArgs = new CancelEventArgs();
				StateChanging(this, cancelEventArgs);
				if (cancelEventArgs.Cancel)
					return;
			}
			
			// Cached before _isExpanded is cleared and before DoLayout shrinks the control to the
			// header.
			_cachedWidth = Width;
			_cachedHeight = Height;

			_isExpanded = false;
			ConfigureTable();

			Content.Visible = false;
			
			if (EnableContentWindow && !DesignMode)
				_contentWindow.Visible = false;
			
			if (StateChanged != null)
				StateChanged(this, null);

			DoLayout();
		}

		/// <summary>
		/// Toggles the current state of this expander (expanded/collapsed).
		/// </summary>
		public void Toggle()
		{
			IsExpanded = !IsExpanded;
		}

		/// <summary>
		/// Returns an Oriented Label which will represent the header for this expander.
		/// </summary>
		/// <param name="expander"></param>
		/// <param name="text"></param>
		/// <param name="backColor"></param>
		/// <returns></returns>
		public static OrientedTextLabel CreateLabelHeader(Expander expander, String text, Color backColor)
		{
			OrientedTextLabel headerLabel = new OrientedTextLabel();
			if (expander.Direction == ExpanderDirection.Left ||
			    expander.Direction == ExpanderDirection.Right)
				headerLabel.RotationAngle = -90;
			headerLabel.Text = text;
			headerLabel.BackColor = backColor;
			headerLabel.AutoSize = true;
			headerLabel.Font = expander.HeaderFont;
			headerLabel.TextAlign = ContentAlignment.MiddleLeft;
			
			// Add header images
			Image collapsedImage  = null,
			expandedImage = null;
				
			switch (expander.Direction)
			{
				case ExpanderDirection.Left:
					collapsedImage = Properties.Resources.ArrowLeft;
					expandedImage = Properties.Resources.ArrowRight;
					// While expanded, the header shows the arrow in the collapsing direction.
					headerLabel.Image = ScaleImage(expander.IsExpanded ? collapsedImage : expandedImage);
					headerLabel.ImageAlign = ContentAlignment.BottomCenter;
					break;
					
				case ExpanderDirection.Right:
					collapsedImage = Properties.Resources.ArrowRight;
					expandedImage = Properties.Resources.ArrowLeft;
					headerLabel.Image = ScaleImage(expander.IsExpanded ? collapsedImage : expandedImage);
					headerLabel.ImageAlign = ContentAlignment.BottomCenter;
					break;
					
				case ExpanderDirection.Top:
					collapsedImage = Properties.Resources.ArrowUp;
					expandedImage = Properties.Resources.ArrowDown;
					headerLabel.Image = ScaleImage(expander.IsExpanded ? collapsedImage : expandedImage);
					headerLabel.ImageAlign = ContentAlignment.MiddleRight;
					break;
					
				case ExpanderDirection.Bottom:
					collapsedImage = Properties.Resources.ArrowDown;
					expandedImage = Properties.Resources.ArrowUp;
					headerLabel.Image = ScaleImage(expander.IsExpanded ? collapsedImage : expandedImage);
					headerLabel.ImageAlign = ContentAlignment.MiddleRight;
					break;
			}
			
			// The scaled images are captured by the handler, so each state change swaps them
			// without rescaling.
			if(collapsedImage != null && expandedImage != null){

				collapsedImage = ScaleImage(collapsedImage);
				expandedImage = ScaleImage(expandedImage);
				expander.StateChanged += delegate {
					headerLabel.Image = expander.IsExpanded ? collapsedImage : expandedImage;
				};
			}
			// Clicking the header toggles the expander. The header is the only built-in toggle.
			headerLabel.Click += delegate {
				expander.Toggle();
			};
			return headerLabel;
		}

		private static Image ScaleImage(Image image)
		{
			// A null image is passed through as null.
			if (image == null) return null;
			var newSize = Solrilor.Utils.GDI.DIP.ToPixels(image.Width, image.Height, 96f);
			return ImageHelper.ResizeImage(image, newSize.Width, newSize.Height);
		}
	}
}
