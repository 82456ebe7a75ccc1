/*
 * Holds read-only dropdown measurements and an animation direction for use by a ComboBox template.
 * Each value is a plain CLR property over a readonly field, so bindings to it receive no change
 * notification.
 */
namespace Telranix.SolneVo.Controls
{
    using System.Windows;

    public sealed class ComboBoxTemplateSettings : DependencyObject
	{
        private readonly double dropDownClosedHeight;
        private readonly double dropDownOffset;
        private readonly double dropDownOpenedHeight;
        private readonly AnimationDirection selectedItemDirection;
        private readonly double dropDownContentMinWidth;

        /// <summary>
        /// The getters return their fields unchanged. The fields are readonly, so their values can
        /// be set only during construction.
        /// </summary>
        public double DropDownClosedHeight => this.dropDownClosedHeight;
        public double DropDownOffset => this.dropDownOffset;
        public double DropDownOpenedHeight => this.dropDownOpenedHeight;
        public AnimationDirection SelectedItemDirection => this.selectedItemDirection;
        public double DropDownContentMinWidth => this.dropDownContentMinWidth;
    }
}
