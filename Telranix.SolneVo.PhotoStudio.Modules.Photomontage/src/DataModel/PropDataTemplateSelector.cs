/*
 * Chooses how a library entry is drawn. A PropDataItem marked IsPlus gets PlusTemplate even if it
 * is also a user item. Otherwise IsUser picks UserTemplate over DefaultTemplate. Any object that
 * is not a PropDataItem falls back to the base selector. A template that was never set comes back
 * as null for its items.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public class PropDataTemplateSelector
        : DataTemplateSelector
    {
        #region Properties
        private DataTemplate _defaultTemplate;
        private DataTemplate _plusTemplate;
        private DataTemplate _userTemplate;

        public DataTemplate DefaultTemplate
        {
            get { return _defaultTemplate; }
            set { _defaultTemplate = value; }
        }

        public DataTemplate PlusTemplate
        {
            get { return _plusTemplate; }
            set { _plusTemplate = value; }
        }

        public DataTemplate UserTemplate
        {
            get { return _userTemplate; }
            set { _userTemplate = value; }
        }
        #endregion

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var i = item as PropDataItem;
            if (i != null)
            {
                if (i.IsPlus)
                {
                    return PlusTemplate;
                }
                return i.IsUser ? UserTemplate : DefaultTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
