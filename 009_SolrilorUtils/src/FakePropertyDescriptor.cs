/*
 * A property descriptor that carries a fixed value with its own category, display name,
 * description and read-only flag, independent of any component. GetValue returns the stored value
 * for whatever component is passed. SetValue and ResetValue do nothing, so edits in a grid never
 * change the value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Solrilor.Utils
{
    public class FakePropertyDescriptor : PropertyDescriptor
    {
        #region ctors
        public FakePropertyDescriptor(String category, String displayName, Object value)
            : this(category, displayName, value, "")
        {
          
        }

        public FakePropertyDescriptor(String category, String displayName, Object value, String description)
            : this(category, displayName, value, description, false)
        {
        }

        /// <summary>
        /// The display name doubles as the descriptor's name, and no attributes are passed to the
        /// base.
        /// </summary>
        public FakePropertyDescriptor(String category, String displayName, Object value, String description, bool isReadOnly)
            : base(displayName, null)
        {
            this._category = category;
            this._displayName = displayName;
            // Null becomes an empty string so PropertyType, which calls GetType on the value,
            // always has an object to work on.
            if (value == null)
                value = "";
            this._value = value;
            this._description = description;
            this._isReadOnly = isReadOnly;
        }
        #endregion

        private Object _value;
        private String _category;
        private String _description;
        private String _displayName;
        private Boolean _isReadOnly;

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Object GetValue(object component)
        {
            return this._value;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {  
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// No owning component type exists, because the value is held here rather than read from a
        /// component.
        /// </summary>
        public override Type ComponentType
        {
            get { return null; }
        }

        public override bool IsReadOnly
        {
            get { return this._isReadOnly; }
        }

        public override Type PropertyType
        {
            // Taken from the runtime type of the stored value; for example, 5 gives Int32, and
            // null, already replaced by "", gives String.
            get { return this._value.GetType(); }
        }

        public override string Category
        {
            get
            {
                return this._category;
            }
        }

        public override string Description
        {
            get
            {
                return this._description;
            }
        }
        
        public override string DisplayName
        {
            get
            {
                return this._displayName;
            }
        }
    }
}
