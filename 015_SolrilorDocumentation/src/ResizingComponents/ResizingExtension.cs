/*
 * Lets any WinForms control be dragged with the left mouse button and marked as the active
 * control. Per-control state lives in a static dictionary that maps each control to one
 * ExtensionProperties instance. The extension methods create that entry on first use and set its
 * Control before any flag, because the EnableMoving setter hooks that control's mouse events.
 * While moving is enabled, MouseDown starts a drag and captures the mouse, MouseMove shifts the
 * control's Location, and MouseUp ends the drag. A MouseClick calls SetActiveControl, which clears
 * IsActiveControl on every other registered control.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Drawing;
using System.Reflection;
using System.IO;

namespace Solrilor.Documentation.ResizingComponents
{
    public static class ControlExtension
    {
        /// <summary>
        /// Keyed by control instance, with one ExtensionProperties per control, created lazily by
        /// the extension methods below.
        /// </summary>
        private static Dictionary<Control, ExtensionProperties> _dic = new Dictionary<Control, ExtensionProperties>();
        
        // This is an extension method
        public static void EnableMoving(this Control control, bool moving)
        {
            
            // Control is assigned before EnableMoving because setting EnableMoving to true
            // subscribes to this.Control's mouse events, which would throw while Control is still
            // null.
            if (_dic.ContainsKey(control) == false)
            {
                ExtensionProperties extProp = new ExtensionProperties();
                extProp.Control = control;
                extProp.EnableMoving = moving;
                _dic.Add(control, extProp);
            }
            else
            {
                // Change the EnableMoving property of the ExtensionProperties associated with this control
                _dic[control].EnableMoving = moving;
            }
        }

        /// <summary>
        /// Reports the EnableMoving flag, not whether a drag is under way; a control that was never
        /// registered gives false and is not added.
        /// </summary>
        public static bool IsMoving(this Control control)
        {
            if (_dic.ContainsKey(control) == false)
            {
                return false;
            }
            return _dic[control].EnableMoving;
        }

        // This is an extension method
        public static void EnableResizing(this Control control, bool resizing)
        {
            if (_dic.ContainsKey(control) == false)
            {
                ExtensionProperties extProp = new ExtensionProperties();
                extProp.Control = control;
                extProp.EnableResizing = resizing;
                _dic.Add(control, extProp);
            }
            else
            {
                // Change the EnableResizing property of the ExtensionProperties associated with this control
                _dic[control].EnableResizing = resizing;
            }
        }

        public static void SetActiveControl(this Control control, bool active)
        {
            if (_dic.ContainsKey(control) == false)
            {
                ExtensionProperties extProp = new ExtensionProperties();
                extProp.Control = control;
                extProp.IsActiveControl = active;
                _dic.Add(control, extProp);
            }
            else
            {
                // Change the IsActiveControl property of the ExtensionProperties associated with this control
                _dic[control].IsActiveControl = active;
            }

            // After this loop, only the given control can still have IsActiveControl true, and
            // each control whose value changes raises its own ActiveControlChanged.
            foreach (Control c in _dic.Keys)
            {
                if (c.Equals(control) == false)
                {
                    // c is already a key, so GetExtensionProperties only looks it up and adds
                    // nothing, which keeps the foreach over Keys from seeing a modified
                    // collection.
                    ExtensionProperties extProp = c.GetExtensionProperties();
                    extProp.IsActiveControl = false;
                    
                }
            }
        }

        /// <summary>
        /// Adds an entry when missing, so callers always get the same instance for a control.
        /// Entries made here have Control set to the given control.
        /// </summary>
        public static ExtensionProperties GetExtensionProperties(this Control control)
        {
            if (_dic.ContainsKey(control) == false)
            {
                ExtensionProperties extProp = new ExtensionProperties();
                extProp.Control = control;
                _dic.Add(control, extProp);
            }
            return _dic[control];
        }
    }
    /// <summary>
    /// Properties attached to another control because of extension method
    /// </summary>
    public class ExtensionProperties
    {
        private bool _isActiveControl;
        /// <summary>
        /// Raised from the IsActiveControl setter only when the stored value actually changes.
        /// </summary>
        public event EventHandler ActiveControlChanged;

        /// <summary>
        /// resourceName must be a manifest resource name in the assembly that contains this code;
        /// the stream is disposed once the Cursor has been constructed from it.
        /// </summary>
        public static Cursor LoadCursor(string resourceName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            //Load cursor from the assembly
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                return new Cursor(stream);
            }
        }

        protected void RaiseActiveControlChanged()
        {
            // The handler list is copied to a local so that a handler removed on another thread
            // between the null check and the call cannot make it null.
            EventHandler copy = this.ActiveControlChanged;
            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        public bool IsActiveControl {
            get {
                return _isActiveControl;
            }
            set
            {
                if (_isActiveControl != value)
                {
                    _isActiveControl = value;
                    this.RaiseActiveControlChanged();

                }
            }
        }

        private bool _enableMoving;
        public bool EnableMoving {
            get {
                return _enableMoving;
            }
            set {
                // The equality check stops repeated true values from attaching the handlers twice,
                // and stops false from removing handlers that were never attached.
                if (_enableMoving != value)
                {
                    _enableMoving = value;
                    
                    if (_enableMoving)
                    {
                        this.Control.MouseDown += new MouseEventHandler(Control_MouseDown);
                        this.Control.MouseUp += new MouseEventHandler(Control_MouseUp);
                        this.Control.MouseMove += new MouseEventHandler(Control_MouseMove);
                        this.Control.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Control_MouseClick);
                    }
                    else
                    {
                        // A new delegate for the same method and target compares equal to the one
                        // added earlier, so -= removes that subscription.
                        this.Control.MouseDown -= new MouseEventHandler(Control_MouseDown);
                        this.Control.MouseUp -= new MouseEventHandler(Control_MouseUp);
                        this.Control.MouseMove -= new MouseEventHandler(Control_MouseMove);
                        this.Control.MouseClick -= new System.Windows.Forms.MouseEventHandler(this.Control_MouseClick);

                    }
                }
            }
        }

        /// <summary>
        /// Hooked only while moving is enabled, so a click makes a control active only if it can be
        /// moved.
        /// </summary>
        private void Control_MouseClick(object sender, MouseEventArgs e)  
        {
            this.Control.SetActiveControl(true);
            
        }

        private bool _enableResizing;
        public bool EnableResizing { 
            get {
                return _enableResizing;
            }
            // Setting it only updates the stored flag; unlike EnableMoving, it attaches no
            // handlers.
            set
            {
                if (_enableResizing != value)
                {
                    _enableResizing = value;
                   
                }
            }
        }

        private bool _isMoving;

        /// <summary>
        /// The grab point, in the control's own client coordinates, taken at MouseDown.
        /// </summary>
        private System.Drawing.Point _movingPoint;

        private System.Drawing.Point _controlLocation;

        /// <summary>
        /// Moving code for the control
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag; other buttons leave _isMoving unchanged.
            if (e.Button == MouseButtons.Left)
            {
                if (this.EnableMoving)
                {
                    _isMoving = true;
                    this._movingPoint = new Point(e.X, e.Y);
                    _controlLocation = this.Control.Location;
                    // Capturing the mouse keeps MouseMove and MouseUp coming to this control even
                    // when the cursor moves faster than the control.
                    this.Control.Capture = true;
                }
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {

            if (this._isMoving)
            {

                // e.X and e.Y are relative to the control, so the offset from the grab point is
                // the distance to move. Grabbed at (10,5) and now at (14,5) gives dx = -4, so the
                // control moves 4 pixels right and the grab point is back under the cursor.
                int dx = this._movingPoint.X - e.X;
                int dy = this._movingPoint.Y - e.Y;

                this.Control.Location = new System.Drawing.Point(this.Control.Location.X - dx, this.Control.Location.Y - dy);
            }
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing any button ends the drag and frees the capture.
            this._isMoving = false;
            this.Control.Capture = false;
        }
        private Control _control;
        public Control Control { 
            get {
                return _control;
            }
            set {
                _control = value;
            }
        }
    }
}
