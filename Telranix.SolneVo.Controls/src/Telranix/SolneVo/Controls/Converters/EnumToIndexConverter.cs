/*
 * Maps enum values to list positions, for use with an index-based selector. Entries placed in XAML
 * become Items and set the order. With no Items, the enum's own integer value is used as the
 * index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    [System.Windows.Markup.ContentPropertyAttribute("Items")]
    public class EnumToIndexConverter : IValueConverter
    {
        public EnumToIndexConverter()
        {
            _items = new List<object>();
        }

        private readonly List<object> _items;

        public List<object> Items
        {
            get { return _items; }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Items.Count > 0)
            {
                // A value that is not in Items gives -1.
                return Items.IndexOf(value);
            }
            // The unboxing cast only succeeds when the value's underlying type is int.
            return (int) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Items.Count > 0)
            {
                // The index must be within Items, or the indexer throws.
                return Items[(int) value];
            }
            else
            {
                // Only an integer that matches a defined member becomes an enum value. Any other
                // integer gives Binding.DoNothing, so the source stays unchanged.
                var name = Enum.GetName(targetType, value);
                if (!string.IsNullOrEmpty(name))
                {
                    return Enum.Parse(targetType, name);
                }
            }
            return Binding.DoNothing;
        }

        #endregion
    }
}
