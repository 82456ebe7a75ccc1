/*
 * Makes expanders act like radio buttons: expanding one collapses the others in its set. Named
 * groups live in a static table that maps a group name to a list of weak references. The GroupName
 * change callback keeps this table current through Register and Unregister, and collected entries
 * are pruned whenever a list is touched. On expand, a grouped expander collapses the other
 * expanded members that share its visual root, while an ungrouped one collapses ungrouped
 * expanders under the same logical parent.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Custom radio expander, behaves like re Radio buttons, but here it's content is hidden when closed and expanded when open
    /// </summary>
    public class RadioExpander : Expander
    {
        // Use a WeakReference so that unreferenced groups can be GC'ed
        private static Hashtable _gs_groups;

        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioExpander), new PropertyMetadata(null, OnGroupNameChanged));

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// Null or empty names are never registered. Example: changing "A" to "B" removes this
        /// expander from the "A" list, drops that list if it empties, then adds the expander to
        /// "B".
        /// </summary>
        private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var radioExpander = (RadioExpander)d;
            var newGroupName = e.NewValue as string;
            var oldGroupName = e.OldValue as string;

            if (!String.IsNullOrEmpty(oldGroupName))
            {
                Unregister(oldGroupName, radioExpander);
            }

            if(!String.IsNullOrEmpty(newGroupName))
            {
                Register(newGroupName, radioExpander);
            }
        }

        /// <summary>
        /// The table is created lazily outside the lock and is then locked itself for list access.
        /// An existing list is pruned of collected entries before the new weak reference is
        /// appended.
        /// </summary>
        private static void Register(string groupName, RadioExpander expander)
        {
            if (_gs_groups == null)
            {
                _gs_groups = new Hashtable(1);
            }

            lock (_gs_groups)
            {
                var g = (ArrayList)_gs_groups[groupName];
                if (g == null)
                {
                    g = new ArrayList(1);
                    _gs_groups[groupName] = g;
                }
                else
                {
                    ClearDeadReferences(g, null);
                }
                g.Add(new WeakReference(expander));
            }
        }

        /// <summary>
        /// Passing the expander to ClearDeadReferences removes it along with any collected entries.
        /// An emptied list is removed so unused names do not stay in the table.
        /// </summary>
        private static void Unregister(string groupName, RadioExpander expander)
        {
            if (_gs_groups != null)
            {
                lock (_gs_groups)
                {
                    var g = (ArrayList)_gs_groups[groupName];
                    if (g != null)
                    {
                        ClearDeadReferences(g, expander);
                        if (g.Count == 0)
                        {
                            _gs_groups.Remove(groupName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index advances only when an entry is kept, because RemoveAt shifts the rest down.
        /// Example: [collected, x, obj] removes index 0, keeps x at 0, then removes obj, leaving
        /// [x]. A null obj removes only collected entries.
        /// </summary>
        private static void ClearDeadReferences(ArrayList list, object obj)
        {
            for (int i = 0; i < list.Count;)
            {
                object target = ((WeakReference)list[i]).Target;
                if (target == null || target == obj)
                {
                    list.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Siblings are collapsed before the base call raises Expanded and updates this expander's
        /// own visual state.
        /// </summary>
        protected override void OnExpanded()
        {
            MakeSiblingsCollapse();
            base.OnExpanded();
        }

        /// <summary>
        /// A Visual yields the root of its PresentationSource, or null when it is not shown in one.
        /// A FrameworkContentElement recurses through its logical parent, and anything else yields
        /// null.
        /// </summary>
        private Visual GetVisualRoot(DependencyObject d)
        {
            Visual root = null;

            Visual visual = d as Visual;
            if (visual != null)
            {
                PresentationSource ps = PresentationSource.FromVisual(visual);
                if (ps != null)
                    root = ps.RootVisual;
            }
            else
            {
                FrameworkContentElement fce = d as FrameworkContentElement;
                if (fce != null)
                {
                    root = GetVisualRoot(fce.Parent);
                }
            }
            return root;
        }

        // Walk up our logical scope looking for RadioExpander siblings in the same
        //   visual tree
        private void MakeSiblingsCollapse()
        {
            var groupName = GroupName;
            if (!String.IsNullOrEmpty(groupName))
            {
                // Comparing roots keeps same-named groups in different windows apart. Two
                // expanders that are not yet shown both have a null root, so they count as one
                // scope.
                Visual root = GetVisualRoot(this);
                if (_gs_groups == null)
                {
                    _gs_groups = new Hashtable(1);
                }
                lock (_gs_groups)
                {
                    ArrayList g = (ArrayList)_gs_groups[groupName];
                    int i = 0;
                    while (i < g.Count)
                    {
                        // Collected entries are removed in place, and the index only advances past
                        // live ones. Setting IsExpanded false on another member runs that member's
                        // collapse path.
                        if (((WeakReference)g[i]).Target is RadioExpander reult)
                        {
                            if (reult != this && reult.IsExpanded &&
                           GetVisualRoot(reult) == root)
                            {
                                reult.IsExpanded = false;
                            }
                            i++;
                        }
                        else
                        {
                            g.RemoveAt(i);
                        }
                    }
                }
                return;
            }

            // Without a group name, only logical siblings under the same parent that also lack a
            // group name are collapsed; with no parent, nothing happens.
            var parent = this.Parent;
            if (parent == null)
            {
                return;
            }

            foreach (object e in LogicalTreeHelper.GetChildren(parent))
            {
                if (e is RadioExpander)
                {
                    RadioExpander other = (RadioExpander)e;
                    if (other != this && String.IsNullOrEmpty(other.GroupName))
                    {
                        if (other.IsExpanded)
                            other.IsExpanded = false;
                    }
                }
            }
        }
    }
}
