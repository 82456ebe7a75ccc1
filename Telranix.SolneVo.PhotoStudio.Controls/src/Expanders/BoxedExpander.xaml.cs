/*
 * Defines an Expander with an icon, a label and an optional reset command, and gives it accordion
 * behaviour where expanding one panel collapses others. Expanders that share a non-empty GroupName
 * are kept in a per-thread table of weak references keyed by that name. When one of them expands,
 * the others in that group that have the same presentation-source root are collapsed. An expander
 * with no group name instead collapses its ungrouped BoxedExpander siblings under the same logical
 * parent. The GroupName change callback moves an instance between group lists and keeps _groupName
 * in step with the table.
 */
using SharpVectors.Converters;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.Expanders
{
    public partial class BoxedExpander : Expander
    {
        #region Properties

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(SvgViewbox), typeof(BoxedExpander));

        public SvgViewbox Icon
        {
            get => (SvgViewbox)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(BoxedExpander));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty ResetButtonCommandProperty = DependencyProperty.Register(nameof(ResetButtonCommand), typeof(ICommand), typeof(BoxedExpander));

        public ICommand ResetButtonCommand
        {
            get => (ICommand)GetValue(ResetButtonCommandProperty);
            set => SetValue(ResetButtonCommandProperty, value);
        }

        /// <summary>
        /// The reset button stays collapsed until ResetButtonVisibility is set to another value.
        /// </summary>
        public static readonly DependencyProperty ResetButtonVisibilityProperty = DependencyProperty.Register(nameof(ResetButtonVisibility), typeof(Visibility), typeof(BoxedExpander),
            new PropertyMetadata(Visibility.Collapsed));

        public Visibility ResetButtonVisibility
        {
            get => (Visibility)GetValue(ResetButtonVisibilityProperty);
            set => SetValue(ResetButtonVisibilityProperty, value);
        }

        /// <summary>
        /// The default empty string means no group, and the change callback registers or
        /// unregisters the expander in s_Groups.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(
                    nameof(GroupName),
                    typeof(string),
                    typeof(BoxedExpander),
                    new FrameworkPropertyMetadata(string.Empty,
                            new PropertyChangedCallback(OnGroupNameChanged)));

        [Localizability(LocalizationCategory.NeverLocalize),
        DefaultValue("")]
        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }
        #endregion

        /// <summary>
        /// Name under which this instance is currently registered in s_Groups, or null when it is
        /// not registered; the callback compares against this field rather than e.OldValue.
        /// </summary>
        private string _groupName;

        public BoxedExpander()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Collapses the competing expanders before the base implementation raises the Expanded
        /// event.
        /// </summary>
        protected override void OnExpanded()
        {
            OnGroupNameChanged();
            base.OnExpanded();
        }

        #region Group in expanders for accordion behavior

        /// <summary>
        /// Maps each group name to an ArrayList of WeakReference entries, so membership does not
        /// keep an expander alive; being ThreadStatic, each UI thread has its own table.
        /// </summary>
        [ThreadStatic] private static Hashtable s_Groups;

        private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoxedExpander expander = (BoxedExpander)d;
            string newName = e.NewValue as string;
            string oldName = expander._groupName;

            // Strings compare by value here, so "A" to "A" does nothing, while "A" to "" only
            // unregisters.
            if (!Equals(newName, oldName))
            {
                if (!string.IsNullOrEmpty(oldName))
                {
                    RemoveExpanderFromGroup(oldName, expander);
                }
                if (!string.IsNullOrEmpty(newName))
                {
                    AddExpanderToGroup(newName, expander);
                }
            }
        }

        private static void AddExpanderToGroup(string groupName, BoxedExpander expander)
        {
            if (s_Groups == null)
            {
                s_Groups = new Hashtable(1);
            }

            lock (s_Groups)
            {
                ArrayList elems = (ArrayList)s_Groups[groupName];
                if (elems == null)
                {
                    elems = new ArrayList(1);
                    s_Groups[groupName] = elems;
                }
                else
                {
                    // An existing list is cleaned of collected entries before the new one is
                    // added, so it does not grow with dead references.
                    PurgeDeadElements(elems);
                }

                elems.Add(new System.WeakReference(expander));
            }

            expander._groupName = groupName;
        }

        /// <summary>
        /// Removes entries whose target was collected, plus any that point at elementToRemove by
        /// reference. The index advances only when an entry is kept, so adjacent removals are not
        /// skipped: for [dead, dead, live], index 0 is removed twice, then the live entry is kept.
        /// </summary>
        private static void PurgeDeadElements(ArrayList elements, object elementToRemove = null)
        {
            for (int i = 0; i < elements.Count;)
            {
                object elem = ((System.WeakReference)elements[i])?.Target;
                if (elem == null || elem == elementToRemove)
                {
                    elements.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private static void RemoveExpanderFromGroup(string groupName, BoxedExpander expander)
        {
            if (s_Groups == null)
            {
                return;
            }

            lock (s_Groups)
            {
                ArrayList elems = (ArrayList)s_Groups[groupName];
                if (elems != null)
                {
                    PurgeDeadElements(elems, expander);
                    // An emptied list is dropped so the table holds no names without members.
                    if (elems.Count == 0)
                    {
                        s_Groups.Remove(groupName);
                    }
                }
            }

            expander._groupName = null;
        }

        /// <summary>
        /// Runs on expansion rather than on a property change, and collapses the other expanders
        /// that compete with this one.
        /// </summary>
        private void OnGroupNameChanged()
        {
            string groupName = GroupName;

            if (!string.IsNullOrEmpty(groupName))
            {
                // Comparing roots keeps a reused group name in separate windows from interfering;
                // expanders without a presentation source both yield null and count as the same
                // root.
                Visual root = GetRootOfVisualTree(this);
                if (s_Groups == null)
                {
                    s_Groups = new Hashtable(1);
                }
                lock (s_Groups)
                {
                    ArrayList visuals = (ArrayList)s_Groups[groupName];

                    for (int i = 0; i < visuals.Count;)
                    {
                        // A reference whose target was collected fails the pattern and is removed
                        // in place; the index advances only for live entries.
                        if (!(((System.WeakReference)visuals[i])?.Target is BoxedExpander otherExpander))
                        {
                            visuals.RemoveAt(i);
                        }
                        else
                        {
                            if (otherExpander != this && otherExpander.IsExpanded && root == GetRootOfVisualTree(otherExpander))
                            {
                                otherExpander.Collapse();
                            }

                            i++;
                        }
                    }
                }
            }
            else
            {
                // Without a group, the scope is the logical siblings under the same parent, and a
                // parentless expander collapses nothing.
                DependencyObject parent = Parent;

                if (parent != null)
                {
                    foreach (object obj in LogicalTreeHelper.GetChildren(parent))
                    {
                        // Grouped siblings are skipped because their own group governs them.
                        if (obj is BoxedExpander otherExpander && otherExpander != this && string.IsNullOrEmpty(otherExpander.GroupName))
                        {
                            if (otherExpander.IsExpanded)
                            {
                                otherExpander.Collapse();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A Visual or Visual3D resolves through its PresentationSource; a FrameworkContentElement
        /// recurses through its logical parent. Anything else, including null, yields null.
        /// </summary>
        private static Visual GetRootOfVisualTree(DependencyObject d)
        {
            if (d is Visual || d is System.Windows.Media.Media3D.Visual3D)
            {
                PresentationSource presentationSource = PresentationSource.FromDependencyObject(d);
                if (presentationSource != null)
                {
                    return presentationSource.RootVisual;
                }
            }
            else if (d is System.Windows.FrameworkContentElement fce)
            {
                return GetRootOfVisualTree(fce.Parent);
            }

            return null;
        }

        /// <summary>
        /// SetCurrentValue changes the effective value without replacing a binding or other value
        /// source on IsExpanded.
        /// </summary>
        private void Collapse()
        {
            SetCurrentValue(IsExpandedProperty, false);
        }

        #endregion
    }
}
