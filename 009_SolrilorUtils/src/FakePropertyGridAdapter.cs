/*
 * Presents a list of FakePropertyDescriptor objects as the properties of an object through
 * ICustomTypeDescriptor, so TypeDescriptor and a PropertyGrid show exactly those entries. Every
 * other member defers to TypeDescriptor with noCustomTypeDesc set to true, so those lookups use
 * the default reflection-based behaviour and do not call back into this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrilor.Utils
{
    public class FakePropertyGridAdapter : ICustomTypeDescriptor
    {
        PropertyDescriptorCollection properties;

        public FakePropertyGridAdapter(List<FakePropertyDescriptor> properties)
        {
            // The list is copied into an array at construction, so later changes to the list do
            // not show here.
            this.properties = new PropertyDescriptorCollection(properties.ToArray());
        }

        #region ICustomTypeDescriptor Members

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Any owner works, because the descriptors ignore the component passed to GetValue.
            return new object();
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            // No property is marked as the default.
            return null;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(new Attribute[0]);
        }

		/// <summary>
		/// The attribute filter is ignored, and the same collection is returned on every call.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return properties;
        }
        #endregion
    }
}
