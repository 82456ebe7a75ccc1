/*
 * A headered control that turns right-expanding FormExpanders into a stack of pages. Each pushed
 * expander adds a breadcrumb and a pivot page holding the expander's content, and popping reverses
 * that. The template must supply PART_Pivot and PART_BreadcrumbBar, and the two item lists are
 * kept in step, with one breadcrumb per pivot item. Clicking a breadcrumb pops pages until that
 * breadcrumb is last.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Navigable Form
    /// </summary>
    public class NavigationForm : HeaderedContentControl
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(NavigationForm), new PropertyMetadata(default(CornerRadius)));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(NavigationForm), new PropertyMetadata(null));
        public static readonly DependencyProperty IsBreadcrumbBarVisibleProperty = DependencyProperty.Register(nameof(IsBreadcrumbBarVisible), typeof(bool), typeof(NavigationForm), new PropertyMetadata(true));
        
        static NavigationForm()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationForm), new FrameworkPropertyMetadata(typeof(NavigationForm)));
        }

        private BreadcrumbBar _breadcrumbBar;
        private Pivot _pivot;
        private ObservableCollection<FormPage> _formPages;

        /// <summary>
        /// Creates a new instance of the <see cref="NavigationForm"/> class.
        /// </summary>
        public NavigationForm()
        {
            _formPages = new ObservableCollection<FormPage>();

            FormPage page0 = new FormPage();
            // The first page's title follows Title one way, so renaming the form renames that
            // page.
            BindingOperations.SetBinding(page0, FormPage.TitleProperty, new Binding(nameof(Title)) { Source = this, Mode = BindingMode.OneWay});
            _formPages.Add(page0);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooking the old bar first means a reapplied template does not leave the previous
            // bar still wired to this form.
            if (_breadcrumbBar != null)
            {
                _breadcrumbBar.ItemClicked -= _breadcrumbBar_ItemClicked;
            }

            _pivot = GetTemplateChild("PART_Pivot") as Pivot;
            _breadcrumbBar = GetTemplateChild("PART_BreadcrumbBar") as BreadcrumbBar;

            if (_breadcrumbBar != null)
            {
                _breadcrumbBar.ItemClicked += _breadcrumbBar_ItemClicked;
            }
        }

        private void _breadcrumbBar_ItemClicked(BreadcrumbBar sender, BreadcrumbBarItemClickedEventArgs args)
        {
            BreadcrumbBarItem item = args.Item as BreadcrumbBarItem;
            if (item != null)
            {
                // Example: with breadcrumbs A, B and C, clicking A pops twice, removing C and then
                // B.
                while (sender.Items[sender.Items.Count - 1] != item)
                {
                    Pop();
                }
            }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Needs the template parts to be loaded. Both new items carry the expander in Tag so that
        /// Pop can return the content to it.
        /// </summary>
        internal void AddExpanderAsPage(FormExpander expander)
        {
            BreadcrumbBarItem breadcrumb = new BreadcrumbBarItem()
            {
                Content = expander.Header,
                Tag = expander
            };

            _breadcrumbBar.Items.Add(breadcrumb);

            object expanderContent = expander.Content;
            // The content is detached from the expander before it goes into the pivot item,
            // because an element can have only one parent at a time.
            expander.Content = null;
            PivotItem pivotItem = new PivotItem()
            {
                Header = expander.Header,
                Content = expanderContent,
                Tag = expander
            };

            _pivot.Items.Add(pivotItem);
            _pivot.SelectedIndex = _pivot.Items.Count - 1;
        }

        public void Pop()
        {
            BreadcrumbBarItem breadcrumb = _breadcrumbBar.Items[_breadcrumbBar.Items.Count - 1] as BreadcrumbBarItem;
            PivotItem pivotItem = _pivot.Items[_pivot.Items.Count - 1] as PivotItem;

            // The previous page is selected before the last one is removed, so the selection never
            // rests on the page being removed.
            _pivot.SelectedIndex = _pivot.Items.Count - 2;
            _pivot.Items.RemoveAt(_pivot.Items.Count - 1);
            _breadcrumbBar.Items.RemoveAt(_breadcrumbBar.Items.Count - 1);

            // The expander and the content are captured before the items' references to them are
            // cleared.
            FormExpander expander = breadcrumb.Tag as FormExpander;
            object pivotItemContent = pivotItem.Content;
            breadcrumb.Content = null;
            breadcrumb.Tag = null;

            pivotItem.Header = null;
            pivotItem.Content = null;
            pivotItem.Tag = null;

            // Setting IsExpanded to false closes the expander; restoring Content afterwards
            // triggers OnContentChanged, which rebinds the header toggle.
            expander.IsExpanded = false;
            expander.Content = pivotItemContent;
        }

        public bool IsBreadcrumbBarVisible
        {
            get { return (bool)GetValue(IsBreadcrumbBarVisibleProperty); }
            set { SetValue(IsBreadcrumbBarVisibleProperty, value); }
        }
    }
}
