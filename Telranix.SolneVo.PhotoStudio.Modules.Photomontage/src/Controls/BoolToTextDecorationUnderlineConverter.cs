using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    /// <summary>
    /// True gives the underline decoration and false none; back again, any non-empty decoration
    /// collection counts as underlined.
    /// </summary>
    public class BoolToTextDecorationUnderlineConverter : IValueConverter
    {
        /// <summary>
        /// Applying this removes every decoration from the text.
        /// </summary>
        public static readonly TextDecorationCollection EmptyDecorations = new TextDecorationCollection();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isUnderline && isUnderline ? TextDecorations.Underline : EmptyDecorations;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TextControl.IsTextDecorationCollectionNonEmpty(value);
        }
    }
}
