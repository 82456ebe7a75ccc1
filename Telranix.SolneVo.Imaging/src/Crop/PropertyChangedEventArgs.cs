/*
 * Event arguments carrying a property's old and new values. The two-argument constructor leaves
 * PropertyName null, which is how CropRatioManager raises CurrentChanged.
 */
using System;
using Telranix.SolneVo.Imaging.Crop;

namespace Telranix.SolneVo.Imaging.Crop
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        private readonly string propertyName;
        private T oldValue;
        private T newValue;

        public virtual string PropertyName => propertyName;
        public T OldValue => oldValue;
        public T NewValue => newValue;

        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public PropertyChangedEventArgs(T oldValue, T newValue, string propertyName) : this(oldValue, newValue)
        {
            this.propertyName = propertyName;
        }
    }
}
