/*
 * Static helpers for WPF controls: upward walks over visual and logical parents, template-part
 * search, measure and arrange passes over a first child, local-value checks, mirroring of one
 * ObservableCollection into another, and item-container lookup that generates a container only
 * when needed. The methods share no state apart from a reflection lookup cached on first use. The
 * upward walks differ in whether the start node is tested: GetAncestorOfType tests it, while
 * FindAncestor, FindParentMatching and IsAncestorOf start from its parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls.Helpers
{
    public static class SharedHelpers
    {
        /// <summary>
        /// Filled on the first call to HasNonDefaultValue and reused after that.
        /// </summary>
        private static MethodInfo _HasNonDefaultValue;

        public static bool HasNonDefaultValue(FrameworkElement fe, DependencyProperty dp)
        {
            // Looks up a non-public instance method of FrameworkElement by name through
            // reflection, so it reaches a member outside the public API.
            if (_HasNonDefaultValue == null) _HasNonDefaultValue = typeof(FrameworkElement).GetMethod("HasNonDefaultValue", BindingFlags.Instance | BindingFlags.NonPublic);

            return (bool)_HasNonDefaultValue.Invoke(fe, new object[] { dp });
        }
        /// <summary>
        /// Only the first visual child is measured; with no children, or a first child that is not
        /// a UIElement, the result is an empty Size (0 by 0).
        /// </summary>
        internal static Size MeasureFirstChild(UIElement presenter, Size constraint)
        {
            var t = (VisualTreeHelper.GetChildrenCount(presenter) > 0) ? VisualTreeHelper.GetChild(presenter, 0) as UIElement : null;

            if (t != null)
            {
                t.Measure(constraint);
                return t.DesiredSize;
            }
            return default;
        }

        /// <summary>
        /// The first child is arranged in a rect at (0,0) of the full arrange size, and that size
        /// is returned whether or not a child exists.
        /// </summary>
        internal static Size ArrangeContentPresenter(UIElement presenter, Size arrangeSize)
        {
            var t = (VisualTreeHelper.GetChildrenCount(presenter) > 0) ? VisualTreeHelper.GetChild(presenter, 0) as UIElement : null;

            t?.Arrange(new Rect(arrangeSize));

            return arrangeSize;
        }


        /// <summary>
        /// Walks visual parents only, starting at the parent of node. It returns the first parent
        /// of the requested type, and returns null as soon as a parent of another type fails the
        /// predicate, so the predicate decides how far the climb may go.
        /// </summary>
        internal static AncestorType FindAncestor<AncestorType>(DependencyObject node, Func<DependencyObject, bool> predicate) where AncestorType : DependencyObject
        {
            while (node != null)
            {
                node = VisualTreeHelper.GetParent(node);

                if (node is AncestorType matchingObject)
                {
                    return matchingObject;
                }

                if (!predicate(node))
                {
                    return null;
                }
            }

            return null;
        }
        /// <summary>
        /// VisualTreeHelper.GetParent accepts only Visual or Visual3D, so a ContentElement goes
        /// straight to its logical parent; other nodes fall back to the logical parent when they
        /// have no visual parent.
        /// </summary>
        internal static DependencyObject GetVisualOrLogicalParent(DependencyObject reference)
        {
            var parent = reference is ContentElement ? null : VisualTreeHelper.GetParent(reference);
            if (parent == null)
            {
                parent = LogicalTreeHelper.GetParent(reference);
            }

            return parent;
        }
        /// <summary>
        /// Only the local value counts: values that come from a style, a template, inheritance or
        /// the default still read as unset here.
        /// </summary>
        internal static bool IsValueUnset(DependencyProperty dependencyProperty, DependencyObject dependencyObject)
        {
            return dependencyObject.ReadLocalValue(dependencyProperty) == DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// Climbs from searchFor through mixed visual and logical parents, so passing the same
        /// object twice returns false because the object itself is never tested.
        /// </summary>
        internal static bool IsAncestorOf(DependencyObject reference, DependencyObject searchFor)
        {
            if (reference == null || searchFor == null)
            {
                return false;
            }

            return FindParentMatching(searchFor, d => d == reference) != null;
        }
        /// <summary>
        /// The starting node is never passed to the condition; the first candidate is its parent.
        /// </summary>
        internal static DependencyObject FindParentMatching(DependencyObject reference, Predicate<DependencyObject> condition)
        {
            while (reference != null)
            {
                reference = GetVisualOrLogicalParent(reference);
                if (reference != null && condition(reference))
                {
                    return reference;
                }
            }

            return null;
        }
        /// <summary>
        /// Depth-first search that descends only into FrameworkElement children whose
        /// TemplatedParent is templateParent, so it stays inside the elements built by that
        /// template. Other children are skipped together with their subtrees, and null comes back
        /// when nothing matches.
        /// </summary>
        internal static TemplatedPartType FindVisualChild<TemplatedPartType>(FrameworkElement reference, FrameworkElement templateParent) where TemplatedPartType : FrameworkElement
        {
            FrameworkElement child = null;
            TemplatedPartType subchild = null;

            for (int i = 0, numChildren = VisualTreeHelper.GetChildrenCount(reference); i < numChildren; i++)
            {
                if (subchild != null)
                {
                    break;
                }

                child = VisualTreeHelper.GetChild(reference, i) as FrameworkElement;
                if (child != null && child.TemplatedParent == templateParent)
                {
                    var c1 = child as TemplatedPartType;
                    // A matching child is returned at once; otherwise its own templated children
                    // are searched before moving to the next sibling.
                    subchild = c1 ?? FindVisualChild<TemplatedPartType>(child, templateParent);
                }
            }

            return subchild;
        }

        /// <summary>
        /// Returns the first ancestor of specified type
        /// </summary>
        public static AncestorType GetAncestorOfType<AncestorType>(DependencyObject firstGuess) where AncestorType : DependencyObject
        {
            DependencyObject target = firstGuess;
            AncestorType correctlyTyped = default;

            while (target != null && correctlyTyped == null)
            {
                // Unlike FindAncestor, firstGuess itself is tested before any parent.
                correctlyTyped = target as AncestorType;
                target = VisualTreeHelper.GetParent(target);
            }

            if (correctlyTyped != null)
            {
                return correctlyTyped;
            }

            return default;
        }
        /// <summary>
        /// Copies the contents of one observable collection to another.
        /// </summary>
        public static void CopyCollection<ElementType>(ObservableCollection<ElementType> source,
          ObservableCollection<ElementType> destination)
        {
            // Destination raises a Reset for the clear and then one Add per item, and ends up in
            // the same order as source.
            destination.Clear();

            foreach (ElementType wee in source)
            {
                destination.Add(wee);
            }
        }

        /// <summary>
        /// Forwards collection changes from one observable collection to another,
        /// instead of recopying the whole collection as the CopyCollection() methods do.
        /// </summary>
        public static void ForwardCollectionChanged<ElementType>(ObservableCollection<ElementType> source,
            ObservableCollection<ElementType> destination,
            NotifyCollectionChangedEventArgs args)
        {
            // Add inserts the new items at consecutive positions, e.g. NewStartingIndex 2 with two
            // items puts them at 2 and 3. Remove deletes by value, taking the first equal item in
            // destination. Reset recopies the whole source.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    int addIndex = args.NewStartingIndex;
                    foreach (ElementType newItem in args.NewItems)
                    {
                        destination.Insert(addIndex++, newItem);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (ElementType oldItem in args.OldItems)
                    {
                        destination.Remove(oldItem);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    CopyCollection(source, destination);
                    break;
            }
        }

        /// <summary>
        /// This method is similar to <see cref="ItemsControl.ItemContainerGenerator"/> <see cref="DependencyObject"/> ContainerFromIndex(int index),
        /// except that it checks first whether a container exists, so that it does not create one unnecessarily.
        /// </summary>
        public static DependencyObject SafeContainerFromIndex(this ItemsControl itemsControl, int index)
        {
            bool createdNewContainer = false;

            var generator = itemsControl.ItemContainerGenerator;
            // An existing container is returned as is, without creating or preparing anything.
            var container = itemsControl.ItemContainerGenerator.ContainerFromIndex(index);

            if (container == null)
            {
                var generatorPosition = ((IItemContainerGenerator)generator).GeneratorPositionFromIndex(index);

                // Starts the generator at the item's position, with the flag allowing a start at
                // an already realized item; disposing the returned object ends that generation
                // batch.
                using (((IItemContainerGenerator)generator).StartAt(generatorPosition, GeneratorDirection.Forward, true))
                {
                    container = ((IItemContainerGenerator)generator).GenerateNext(out createdNewContainer);
                }
            }

            // Only a freshly generated container is prepared, so a reused one is not prepared a
            // second time.
            if (createdNewContainer)
            {
                ((IItemContainerGenerator)generator).PrepareItemContainer(container);
            }

            return container;
        }
    }
}
