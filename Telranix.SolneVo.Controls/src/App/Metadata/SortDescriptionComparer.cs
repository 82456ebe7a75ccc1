/*
 * Sorts items by an ordered list of sort descriptions, each giving a property path and a
 * direction. The constructor builds one accessor per description and picks a culture-aware
 * comparer. Compare walks the keys in order and returns the first nonzero result. SortList wraps
 * each item in a holder whose values array caches evaluated keys, so during Array.Sort each key of
 * each item is evaluated at most once, and only when every earlier key tied. The holders are
 * structs boxed into Compare, so the cache works through the shared array reference, not through
 * the struct copy.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace App.Metadata
{
    internal class SortDescriptionComparer : IComparer
    {
        internal IComparer GetComparer()
        {
            return this.comparer;
        }

        internal SortDescriptionComparer(SortDescriptionCollection sortDescriptions, CultureInfo culture)
        {
            this.sortDescriptions = sortDescriptions;
            this.accessors = this.CreateAccessors(this.sortDescriptions);
            // Null and the invariant culture both get the invariant comparer, and the current
            // culture gets the default comparer. Any other culture gets a new comparer bound to
            // that culture.
            this.comparer = ((culture == null || culture == CultureInfo.InvariantCulture) ? Comparer.DefaultInvariant : ((culture == CultureInfo.CurrentCulture) ? Comparer.Default : new Comparer(culture)));
        }

        public int Compare(object x, object y)
        {
            int result = 0;
            // Example with keys Name ascending then Age descending: equal names give 0 at i = 0.
            // Ages 30 and 40 then compare to -1, which is negated to 1, so the item with Age 40
            // sorts first.
            for (int i = 0; i < this.accessors.Length; i++)
            {
                object xValue = this.accessors[i].GetValue(x);
                object yValue = this.accessors[i].GetValue(y);
                result = this.comparer.Compare(xValue, yValue);
                if (this.accessors[i].descending)
                {
                    result = -result;
                }
                if (result != 0)
                {
                    break;
                }
            }
            // With no accessors, or when every key ties, the result is 0.
            return result;
        }

        internal static void SortList(ArrayList list, IComparer comparer)
        {
            SortDescriptionComparer sortComparer = comparer as SortDescriptionComparer;
            // Any other comparer sorts the list directly, without value caching.
            if (sortComparer == null)
            {
                list.Sort(comparer);
                return;
            }
            int count = list.Count;
            int accessorCount = sortComparer.accessors.Length;
            SortDescriptionComparer.SortItemHolder[] holders = new SortDescriptionComparer.SortItemHolder[count];
            for (int i = 0; i < count; i++)
            {
                holders[i].Initialize(list[i], accessorCount);
            }
            // The holders are sorted rather than the items, so Compare receives boxed holders and
            // GetValue reads their caches.
            Array.Sort(holders, sortComparer);
            for (int j = 0; j < count; j++)
            {
                list[j] = holders[j].GetItem();
            }
        }

        private SortDescriptionComparer.PropertyValueAccessor[] CreateAccessors(SortDescriptionCollection descriptions)
        {
            SortDescriptionComparer.PropertyValueAccessor[] newAccessors = new SortDescriptionComparer.PropertyValueAccessor[descriptions.Count];
            for (int i = 0; i < descriptions.Count; i++)
            {
                PropertyPath propertyPath;
                // A null or empty property name leaves the path null, which makes the item itself
                // the sort key.
                if (string.IsNullOrEmpty(descriptions[i].PropertyName))
                {
                    propertyPath = null;
                }
                else
                {
                    propertyPath = new PropertyPath(descriptions[i].PropertyName, new object[0]);
                }
                newAccessors[i].sortIndex = i;
                newAccessors[i].propertyPath = propertyPath;
                newAccessors[i].descending = (descriptions[i].Direction == ListSortDirection.Descending);
            }
            return newAccessors;
        }

        private SortDescriptionComparer.PropertyValueAccessor[] accessors;

        private SortDescriptionCollection sortDescriptions;

        private Comparer comparer;

        private struct PropertyValueAccessor
        {
            internal object GetValue(object o)
            {
                SortItemHolder? holder;
                // Plain items are evaluated on every call; holders go through the cache.
                if ((holder = (o as SortItemHolder?)) == null)
                {
                    return this.EvaluatePath(o);
                }
                return this.GetCachedValue(holder.GetValueOrDefault());
            }

            private object GetCachedValue(SortDescriptionComparer.SortItemHolder holder)
            {
                // UnsetValue marks a key not yet evaluated. Compare reads keys in index order, so
                // slot sortIndex has always been filled or marked before it is read.
                object value = holder.GetValueAt(this.sortIndex);
                if (value == DependencyProperty.UnsetValue)
                {
                    object evaluated = this.EvaluatePath(holder.GetItem());
                    // SetValueAt also marks the following slot, so the next key is evaluated
                    // lazily only when this one ties.
                    holder.SetValueAt(this.sortIndex, evaluated);
                    value = evaluated;
                }
                return value;
            }

            private object EvaluatePath(object item)
            {
                object value;
                if (this.propertyPath == null)
                {
                    value = item;
                }
                else
                {
                    // SetContext and GetValue are non-public on PropertyPath, so they are called
                    // by reflection. The IDisposable returned by SetContext is disposed after the
                    // value is read.
                    using (ReflectionHelper.InvokeInstanceMethod<IDisposable>(this.propertyPath, "SetContext", new object[]
                    {
                        item
                    }))
                    {
                        value = ReflectionHelper.InvokeInstanceMethod<object>(this.propertyPath, "GetValue", new object[0]);
                    }
                }
                // Unset values, and values that BindingExpressionBase.IsNullValue reports as null,
                // both become null, so they compare as null.
                if (value == DependencyProperty.UnsetValue || ReflectionHelper.InvokeTypedMethod<BindingExpressionBase, bool>(null, "IsNullValue", new object[] { value }))
                {
                    value = null;
                }
                return value;
            }

            internal int sortIndex;

            internal PropertyPath propertyPath;

            internal bool descending;
        }

        private struct SortItemHolder
        {
            private object item;

            private object[] values;

            public object GetItem()
            {
                return this.item;
            }

            public void Initialize(object item, int count)
            {
                this.item = item;
                this.values = new object[count];
                // Only slot 0 starts marked; each later slot is marked by SetValueAt when the slot
                // before it is filled.
                this.values[0] = DependencyProperty.UnsetValue;
            }

            public object GetValueAt(int index)
            {
                return this.values[index];
            }

            public void SetValueAt(int index, object value)
            {
                this.values[index] = value;
                index++;
                if (index < this.values.Length)
                {
                    this.values[index] = DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
