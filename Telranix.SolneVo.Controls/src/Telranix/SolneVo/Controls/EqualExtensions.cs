using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Provides methods for <see cref="object" /> instances to compare.
    /// </summary>
    public static class EqualExtensions
    {
        /// <summary>
        /// Value comparison for objects
        /// </summary>
        /// <param name="value1">An object to compare</param>
        /// <param name="value2">An object to compare</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public static Boolean ValueEquals(this Object value1, Object value2)
        {
            // Same reference, or both null, counts as equal without further checks.
            if (value1 == value2)
                return true;
            // A null on one side equals an empty decoration or effect collection, so an unset text
            // property matches an empty collection; any other type against null is unequal.
            if (value1 == null)
            {
                if (value2 is TextDecorationCollection)
                    return ((TextDecorationCollection)value2).Count == 0;
                if (value2 is TextEffectCollection)
                    return ((TextEffectCollection)value2).Count == 0;
                return false;
            }
            if (value2 == null)
            {
                if (value1 is TextDecorationCollection)
                    return ((TextDecorationCollection)value1).Count == 0;
                if (value1 is TextEffectCollection)
                    return ((TextEffectCollection)value1).Count == 0;
                return false;
            }
            // Values of different runtime types never compare equal, so each cast below only sees
            // two values of the same type.
            if (value1.GetType() != value2.GetType())
                return false;

            // Decorations are compared element by element through the typed overload.
            if (value1 is TextDecorationCollection)
            {
                var collection1 = (TextDecorationCollection)value1;
                var collection2 = (TextDecorationCollection)value2;
                return collection1.ValueEquals(collection2);
            }
            if (value1 is FontFamily)
            {
                var font1 = (FontFamily)value1;
                var font2 = (FontFamily)value2;
                return font1.Equals(font2);
            }
            // Solid brushes compare by color; other brushes compare by the text BrushUtil produces
            // for them.
            if (value1 is Brush)
            {
                return ((Brush)value1).ValueEquals((Brush)value2);
            }
            if (value1 is DropShadowEffect)
            {
                return ((DropShadowEffect)value1).ValueEquals((DropShadowEffect)value2);
            }
            if (value1 is BlurEffect)
            {
                return ((BlurEffect)value1).ValueEquals((BlurEffect)value2);
            }
            // Any other type falls back to its ToString text, so two values are equal when they
            // print alike, e.g. two doubles of 0.5 both give "0.5".
            var str1 = value1.ToString();
            var str2 = value2.ToString();
            return str1 == str2;
        }

        /// <summary>
        /// Value comparison for TextDecoration collections
        /// </summary>
        /// <param name="textDecorations1">A TextDecoration collection to compare</param>
        /// <param name="textDecorations">A TextDecoration collection to compare</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public static Boolean ValueEquals(this TextDecorationCollection textDecorations1, TextDecorationCollection textDecorations)
        {
            // A null second collection is unequal here even when the first is also null; the
            // object overload deals with nulls before calling this.
            if (textDecorations == null)
                return false;
            if (textDecorations1 == textDecorations)
                return true;
            // Order matters: the same decorations in a different order compare unequal.
            if (textDecorations1.Count != textDecorations.Count)
                return false;
            for (Int32 i = 0; i < textDecorations1.Count; i++)
            {
                if (!textDecorations1[i].ValueEquals(textDecorations[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Value comparison for TextDecoration objects
        /// </summary>
        /// <param name="textDecoration1">A TextDecoration to compare</param>
        /// <param name="textDecoration">A TextDecoration to compare</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public static Boolean ValueEquals(this TextDecoration textDecoration1, TextDecoration textDecoration)
        {
            if (textDecoration == null)
                return false;
            if (textDecoration1 == textDecoration)
                return true;
            // Location, pen offset and both units must all match before the pens are looked at.
            if (textDecoration1.Location != textDecoration.Location
                || textDecoration1.PenOffset != textDecoration.PenOffset
                || textDecoration1.PenOffsetUnit != textDecoration.PenOffsetUnit
                || textDecoration1.PenThicknessUnit != textDecoration.PenThicknessUnit)
                return false;
            // Two null pens count as equal; a null pen against a non-null pen does not.
            if (textDecoration1.Pen != null)
                return textDecoration1.Pen.Equals(textDecoration.Pen);
            else
                return textDecoration.Pen == null;
        }

        /// <summary>
        /// Value comparison for Brush objects
        /// </summary>
        /// <param name="brush1">Brush to compare</param>
        /// <param name="brush2">Brush to compare</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public static Boolean ValueEquals(this Brush brush1, Brush brush2)
        {
            // For two solid brushes only Color is compared.
            var b1 = brush1 as SolidColorBrush;
            var b2 = brush2 as SolidColorBrush;
            if (b1 != null && b2 != null)
                return b1.Color.Equals(b2.Color);

            var str1 = Telranix.SolneVo.Controls.Helpers.BrushUtil.ToString(brush1, false);
            var str2 = Telranix.SolneVo.Controls.Helpers.BrushUtil.ToString(brush2, false);
            // A brush that BrushUtil turns into null never equals anything on this path.
            return str1 != null && str2 != null && str1 == str2;
        }

        /// <summary>
        /// Value comparison for DropShadowEffect objects
        /// </summary>
        /// <param name="effect1">DropShadowEffect to compare</param>
        /// <param name="effect2">DropShadowEffect to compare</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public static Boolean ValueEquals(this DropShadowEffect effect1, DropShadowEffect effect2)
        {
            var e1 = effect1;
            if (e1 == null)
                return false;
            // All six listed shadow properties must match.
            return e1.Color.Equals(effect2.Color)
                && e1.Direction.Equals(effect2.Direction)
                && e1.Opacity.Equals(effect2.Opacity)
                && e1.RenderingBias.Equals(effect2.RenderingBias)
                && e1.BlurRadius.Equals(effect2.BlurRadius)
                && e1.ShadowDepth.Equals(effect2.ShadowDepth);
        }

        /// <summary>
        /// Value comparison for BlurEffect objects
        /// </summary>
        /// <param name="brush1">BlurEffect to compare</param>
        /// <param name="brush2">BlurEffect to compare</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public static Boolean ValueEquals(this BlurEffect brush1, BlurEffect brush2)
        {
            var b1 = brush1;
            if (b1 == null)
                return false;
            // Only Radius takes part in the comparison.
            return b1.Radius.Equals(brush2.Radius);
        }
    }
}
