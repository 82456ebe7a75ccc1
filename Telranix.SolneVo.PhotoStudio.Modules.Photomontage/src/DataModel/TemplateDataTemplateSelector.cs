/*
 * Picks the gallery item template: the special entry gets SpecialTemplate, other template items
 * get DefaultTemplate, and any other object goes to the base selector.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public class TemplateDataTemplateSelector : DataTemplateSelector
    {
        private System.Windows.DataTemplate _defaulttemplate;
        public System.Windows.DataTemplate DefaultTemplate { get => _defaulttemplate; set => _defaulttemplate = value; }

        private System.Windows.DataTemplate _specialtemplate;
        public System.Windows.DataTemplate SpecialTemplate { get => _specialtemplate; set => _specialtemplate = value; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var ditem = item as TemplateDataItem;
            if (ditem != null)
            {
                // If the matching property was never set, this returns null for that kind of item.
                return ditem.IsSpecial ? SpecialTemplate : DefaultTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
