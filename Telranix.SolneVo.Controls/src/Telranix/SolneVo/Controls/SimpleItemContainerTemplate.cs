/*
 * Chooses a container template for each item from two settable templates.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class SimpleItemContainerTemplate : ItemContainerTemplateSelector
    {
        private ItemContainerTemplate _itemTemplate;
        private ItemContainerTemplate _separatorTemplate;

        public ItemContainerTemplate ItemTemplate
        {
            get
            {
                return _itemTemplate;
            }
            set
            {
                _itemTemplate = value;
            }
        }

        public ItemContainerTemplate SeparatorTemplate
        {
            get
            {
                return _separatorTemplate;
            }
            set
            {
                _separatorTemplate = value;
            }
        }

        /// <summary>
        /// A null item gets SeparatorTemplate when one is set. Every other item, including null
        /// when no separator template is set, gets ItemTemplate, and the base selector decides only
        /// when ItemTemplate is null. ItemContainerTemplate derives from DataTemplate, so either
        /// template can be returned.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, ItemsControl parentItemsControl)
        {
            if (item == null && SeparatorTemplate != null)
            {
                return SeparatorTemplate;
            }
            return ItemTemplate ?? base.SelectTemplate(item, parentItemsControl);
        }
    }
}
