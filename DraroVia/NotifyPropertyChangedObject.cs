using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DraroVia
{
    /// <summary>
    /// Keeps bindable property values in a store keyed by property name. A name never set reads as
    /// default(T).
    /// </summary>
    public class NotifyPropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetPropertyValue<T>([CallerMemberName] string propertyName = null)
        {
            lock (_Values)
            {
                return _Values.TryGetValue(propertyName, out object value) ? (T)value : default(T);
            }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged. Returns false, with no event, when the value
        /// equals the one stored.
        /// </summary>
        protected bool SetPropertyValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (!SetPropertyValueSilently(value, propertyName))
            {
                return false;
            }
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected bool SetPropertyValueSilently<T>(T value, [CallerMemberName] string propertyName = null)
        {
            lock (_Values)
            {
                if (EqualityComparer<T>.Default.Equals(GetPropertyValue<T>(propertyName), value))
                {
                    return false;
                }
                _Values[propertyName] = value;
                return true;
            }
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
    }
}
