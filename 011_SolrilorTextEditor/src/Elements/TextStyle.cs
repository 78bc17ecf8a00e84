#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Utils.Events;

#endregion Using Directives

namespace Solrilor.TextEditor.Elements
{

    /// <summary>
    /// Defines the text appearance.
    /// </summary>
    public class TextStyle : IDisposable, ICloneable, ISuspendEvents
    {
        #region Fields

        /// <summary>
        /// Created lazily from _fontDescription by the Font getter and disposed when replaced
        /// through the private setter.
        /// </summary>
        private Font _font;
        private FontDescription _fontDescription;
        private Color _foreColor;
        private Color _backColor;
        /// <summary>
        /// Cached measurement used by Height; SizeF.Empty means it has not been measured yet.
        /// </summary>
        private SizeF _size;
        /// <summary>
        /// Nesting depth of SuspendEvents calls; StyleChanged is raised only while this is zero.
        /// </summary>
        private int _suspendEventCount;

        #endregion Fields 


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TextStyle"/> class.
        /// </summary>
        /// <param name="familyName">Name of the family.</param>
        public TextStyle(string familyName)
            : this(new FontDescription(familyName, 12f, FontStyle.Regular), Color.Black, Color.White)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextStyle"/> class.
        /// </summary>
        /// <param name="fontDescription">The font description.</param>
        /// <param name="foreColor">Color of the fore.</param>
        /// <param name="backColor">Color of the back.</param>
        public TextStyle(FontDescription fontDescription, Color foreColor, Color backColor)
        {
            _fontDescription = fontDescription;
            _foreColor = foreColor;
            _backColor = backColor;
            _size = SizeF.Empty;
        }

        #endregion Constructors


        #region Events

        /// <summary>
        /// Occurs when the style changes.
        /// </summary>
        public event EventHandler StyleChanged;

        #endregion Events


        #region Properties

        /// <summary>
        /// Description of the textstyle.
        /// </summary>
        public FontDescription FontDescription
        {
            get { return _fontDescription; }
            set 
            {
                _fontDescription = value;
                // Assigned directly rather than through the Font setter, so the previous font is
                // dropped without being disposed.
                _font = null;
                _size = SizeF.Empty;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets TextStyle's font.
        /// </summary>
        public Font Font
        {
            get
            {
                // Built on first use so that a run of property changes creates one font, not one
                // per change.
                if (_font == null)
                {
                    _font = _fontDescription.CreateFont();
                }
                return _font;
            }
            private set
            {
                // Disposes the old GDI font before replacing it; every style setter assigns null
                // here so the next Font read rebuilds it.
                if (_font != null)
                {
                    _font.Dispose();
                }
                _font = value;
                _size = SizeF.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the name of the family.
        /// </summary>
        /// <value>The name of the family.</value>
        public string FamilyName
        {
            // Reads from the realised font, which may report a different family than the one
            // requested if that family is not installed.
            get { return Font.Name; }
            set
            {
                // Case-insensitive compare, so changing only the case of the name neither rebuilds
                // the font nor raises StyleChanged.
                if (!_fontDescription.FamilyName.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    _fontDescription.FamilyName = value;
                    this.Font = null;
                    RaiseTextStyleChangedEvent();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public float Size
        {
            get { return Font.Size; }
            set
            {
                // Exact float comparison; an unchanged size skips the rebuild and the event.
                if (_fontDescription.Size == value) return;
                _fontDescription.Size = value;
                this.Font = null;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TextStyle"/> is bold.
        /// </summary>
        /// <value><c>true</c> if bold; otherwise, <c>false</c>.</value>
        public bool Bold
        {
            get { return Font.Bold; }
            set
            {
                // Bold, Italic, Strikeout and Underline toggle one flag each and leave the others
                // in Style untouched, always raising StyleChanged even when the flag did not
                // change.
                if (value) _fontDescription.Style |= FontStyle.Bold;
                else _fontDescription.Style &= ~FontStyle.Bold;
                this.Font = null;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TextStyle"/> is italic.
        /// </summary>
        /// <value><c>true</c> if italic; otherwise, <c>false</c>.</value>
        public bool Italic
        {
            get { return Font.Italic; }
            set
            {
                if (value) _fontDescription.Style |= FontStyle.Italic;
                else _fontDescription.Style &= ~FontStyle.Italic;
                this.Font = null;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TextStyle"/> is strikeout.
        /// </summary>
        /// <value><c>true</c> if strikeout; otherwise, <c>false</c>.</value>
        public bool Strikeout
        {
            get { return Font.Strikeout; }
            set
            {
                if (value) _fontDescription.Style |= FontStyle.Strikeout;
                else _fontDescription.Style &= ~FontStyle.Strikeout;
                this.Font = null;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TextStyle"/> is underline.
        /// </summary>
        /// <value><c>true</c> if underline; otherwise, <c>false</c>.</value>
        public bool Underline
        {
            get { return Font.Underline; }
            set
            {
                if (value) _fontDescription.Style |= FontStyle.Underline;
                else _fontDescription.Style &= ~FontStyle.Underline;
                this.Font = null;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the color of the fore.
        /// </summary>
        /// <value>The color of the fore.</value>
        public Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                _foreColor = value;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the color of the back.
        /// </summary>
        /// <value>The color of the back.</value>
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                _backColor = value;
                RaiseTextStyleChangedEvent();
            }
        }

        /// <summary>
        /// Used to determine line height etc.
        /// Returns the measured height of the font.
        /// </summary>
        public float Height
        {
            get 
            {
                // Measured once and then kept; the size, family and style setters clear _size, so
                // Height is measured again after the font changes.
                if (_size == SizeF.Empty)
                {
                    // A separate font is created and disposed here so measuring does not force
                    // creation of the cached Font.
                    using (Font measurementFont = _fontDescription.CreateFont())
                        _size = TextUtils.MeasureText("ZZZZ", measurementFont);
                }
                return _size.Height; 
            }
        }
        #endregion Properties


        #region Methods

        protected void RaiseTextStyleChangedEvent()
        {
            // Changes made while suspended are dropped; ResumeEvents does not replay them.
            if (_suspendEventCount > 0) return;
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null call.
            EventHandler h = StyleChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            this.Font = null;
            // Clears subscribers so the style no longer keeps their owners alive.
            this.StyleChanged = null;
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        public TextStyle Copy()
        {
            Color f = this.ForeColor;
            Color b = this.BackColor;
            // The new style receives the same FontDescription reference, so setting FamilyName,
            // Size or a style flag on either instance changes the description the other reads. The
            // font and the measured size are not copied and are rebuilt on demand.
            return new TextStyle(_fontDescription, f, b); 
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            return this.Copy();
        }

        /// <summary>
        /// Determines whether the specified is equal to this instance.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>
        ///   <c>true</c> if the specified is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is TextStyle)
            {
                TextStyle ts = (TextStyle)obj;
                // Equality is by font description and both colours, not by the realised Font, so
                // two styles can be equal before either has created its font.
                bool equal = _fontDescription.Equals(ts._fontDescription);
                equal &= _foreColor.Equals(ts._foreColor);
                equal &= _backColor.Equals(ts._backColor);
                return equal;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Built from the same three parts Equals compares, keeping equal styles at equal hash
            // codes.
            return _fontDescription.GetHashCode() + ForeColor.GetHashCode() + BackColor.GetHashCode();
        }
        #endregion Methods


        #region ISuspendEvents Members

        /// <summary>
        /// Suspends the events.
        /// </summary>
        public void SuspendEvents()
        {
            _suspendEventCount++;
        }

        /// <summary>
        /// Resumes the events.
        /// </summary>
        public void ResumeEvents()
        {
            this.ResumeEvents(false);
        }

        /// <summary>
        /// Resumes the events.
        /// </summary>
        /// <param name="fireLastEvent">if set to <c>true</c> [fire last event].</param>
        public void ResumeEvents(bool fireLastEvent)
        {
            ResumeEvents(fireLastEvent, false);
        }

        /// <summary>
        /// Resumes the events.
        /// </summary>
        /// <param name="fireLastEvent">if set to <c>true</c> [fire last event].</param>
        /// <param name="resumeImmediately">if set to <c>true</c> [resume immediately].</param>
        public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
        {
            // Extra resumes past zero are ignored, so the count never goes negative.
            if (_suspendEventCount == 0)
            {
                return;
            }
            // resumeImmediately ends every nested suspension at once. fireLastEvent is accepted
            // but the shown code never uses it.
            if (resumeImmediately)
            {
                _suspendEventCount = 0;
            }
            else
            {
                _suspendEventCount--;
            }
        }

        #endregion
    }
}
