/*
 * Routed event data carrying a changed property's name and its new value, both set only by the
 * constructor because the setters are private.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class PropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public PropertyChangedEventArgs(string propertyName, T newValue)
        {
            PropertyName = propertyName;
            NewValue = newValue;
        }

        public T NewValue { get; private set; }

        public string PropertyName { get; private set; }
    }
}
