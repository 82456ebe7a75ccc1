/*
 * Declares an icon that holds a FluentSymbolRegular in its Symbol dependency property, with no
 * change callback and no drawing code of its own. The default is CheckboxCheckedSync20Regular
 * rather than the enum's zero value, so an icon built with the parameterless constructor still
 * carries that symbol. Its display depends on the style keyed on this type through the overridden
 * DefaultStyleKey.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// Represents a symbol icon from the regular Fluent symbol library.
	/// Provides XAML element syntax for displaying an icon at run-time.
	/// </summary> 
	public sealed class FluentIconRegular : IconElement
    {
        public static readonly DependencyProperty SymbolProperty;

        static FluentIconRegular()
        {
            SymbolProperty = DependencyProperty.Register(
                "Symbol",
                typeof(FluentSymbolRegular),
                typeof(FluentIconRegular),
                new PropertyMetadata(FluentSymbolRegular.CheckboxCheckedSync20Regular));
            
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (FluentIconRegular),
                new FrameworkPropertyMetadata(typeof (FluentIconRegular)));
        }
        
		public FluentIconRegular()
        {
        }

        public FluentIconRegular(FluentSymbolRegular symbol)
        {
            // Setting Symbol here creates a local value, which takes precedence over the
            // registered default and any style setter.
            Symbol = symbol;
        }

        public FluentSymbolRegular Symbol
        {
            get { return (FluentSymbolRegular)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }
    }
}
