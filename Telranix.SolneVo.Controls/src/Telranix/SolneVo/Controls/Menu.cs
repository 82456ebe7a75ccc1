/*
 * Menu whose default style is keyed to its own type, and which wraps items in this namespace's
 * MenuItem containers unless an item can serve as its own container.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class Menu : System.Windows.Controls.Menu
    {
        //============================================================
        // Constructors
        //============================================================

        #region "constructors"

        static Menu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Menu),
                new FrameworkPropertyMetadata(typeof(Menu)));
        }

		#endregion

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			// Items of other types still go through the base check, so the base menu's own
			// container rules are kept.
			return (item is MenuItem) || base.IsItemItsOwnContainerOverride(item);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new MenuItem();
		}
	}
}
