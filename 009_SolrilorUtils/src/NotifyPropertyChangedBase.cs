using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Solrilor.Utils
{
    /// <summary>
    /// Base class that raises INotifyPropertyChanged.PropertyChanged for its derived properties.
    /// </summary>
    [Serializable]
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value each property had before its last change through SetProperty, by property
        /// name; handlers of PropertyChanged read the old value here.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, object> ValuesBefore { get; } = new Dictionary<string, object>();

        [NonSerialized]
        private int _suspendCount;

        /// <summary>
        /// Name of the property changed last through SetProperty.
        /// </summary>
        [XmlIgnore]
        public string PropertyName { get; private set; }

        /// <summary>
        /// Until the matching ResumeEvents, changes are stored but PropertyChanged is not raised.
        /// </summary>
        public void SuspendEvents()
        {
            _suspendCount++;
        }

        public void ResumeEvents()
        {
            if (_suspendCount > 0)
                _suspendCount--;
        }

        /// <summary>
        /// Raises PropertyChanged; overrides may replace the event data.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (_suspendCount > 0)
                return;
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores value in field and raises PropertyChanged when it differs from the old value;
        /// onChanged runs after the field is set and before the event. Returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged = null, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return false;
            ValuesBefore[propertyName] = field;
            PropertyName = propertyName;
            field = value;
            onChanged?.Invoke();
            RaisePropertyChangedEvent(propertyName);
            return true;
        }

        /// <summary>
        /// Sets the property propertyName of source, e.g. the model a view model wraps, when its
        /// value differs. The caller raises its own PropertyChanged.
        /// </summary>
        protected bool SetPropertyWithSource(object source, object value, string propertyName)
        {
            var property = source.GetType().GetProperty(propertyName);
            if (Equals(property.GetValue(source), value))
                return false;
            property.SetValue(source, value);
            return true;
        }
    }
}
