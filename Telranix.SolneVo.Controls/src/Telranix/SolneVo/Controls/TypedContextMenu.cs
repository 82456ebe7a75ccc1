using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Context menu whose generated containers are instances of ContainerType, created through its
    /// parameterless constructor.
    /// </summary>
    public class TypedContextMenu : ContextMenu
    {
        /// <summary>
        /// Gets the type of the container to use for new instances.
        /// </summary>
        public static readonly DependencyProperty ContainerTypeProperty =
            DependencyProperty.Register("ContainerType", typeof(Type), typeof(TypedContextMenu), new PropertyMetadata(null));


		#region "methods"

		protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Only an exact type match counts, so subclasses of ContainerType are wrapped. A null
            // item throws here.
            return item.GetType() == ContainerType || item is Separator;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // ContainerType must be set to a type with a public parameterless constructor that
            // derives from DependencyObject; otherwise generating a container throws.
            return (DependencyObject)Activator.CreateInstance(ContainerType);
        }

        /// <summary>
        /// Gets or sets the type of the container to use for new instances.
        /// </summary>
        public Type ContainerType
        {
            get { return (Type)GetValue(ContainerTypeProperty); }
            set { SetValue(ContainerTypeProperty, value); }
        }
		#endregion
	}

    public class MenuFlyoutSeparator : System.Windows.Controls.Separator
    {
        #region "constructors"

        static MenuFlyoutSeparator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MenuFlyoutSeparator),
                new FrameworkPropertyMetadata(typeof(MenuFlyoutSeparator)));
        }
        #endregion
    }
}
