using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using App.Metadata;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Main panel of a BreadcrumbBar; its overflow panel reads the generated items from here.
    /// </summary>
    public class BreadcrumbBarPanel : ToolBarPanel
    {
        /// <summary>
        /// The containers generated for the bar's items, in order, including those that overflowed.
        /// </summary>
        internal List<UIElement> GeneratedItemsCollection => this.GetBasePropertyValueAs<List<UIElement>>("GeneratedItemsCollection");
    }
}
