using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Base of the value converters; usable as a resource or inline as a markup extension.
    /// ConvertBack is not supported unless a converter overrides it.
    /// </summary>
    public abstract class ValueConverterBase : MarkupExtension, IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
