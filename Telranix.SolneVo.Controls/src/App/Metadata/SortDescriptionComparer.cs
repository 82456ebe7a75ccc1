using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace App.Metadata
{
    /// <summary>
    /// Orders items by each sort description in turn; a later description only counts when all
    /// earlier ones tie.
    /// </summary>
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
            // Null or invariant culture compares culture-insensitively, the current culture uses
            // Comparer.Default, and any other culture gets its own Comparer.
            this.comparer = ((culture == null || culture == CultureInfo.InvariantCulture) ? Comparer.DefaultInvariant : ((culture == CultureInfo.CurrentCulture) ? Comparer.Default : new Comparer(culture)));
        }

        /// <summary>
        /// With no sort descriptions the loop never runs and every pair compares equal (0).
        /// </summary>
        public int Compare(object x, object y)
        {
            int num = 0;
            for (int i = 0; i < this.accessors.Length; i++)
            {
                object value = this.accessors[i].GetValue(x);
                object value2 = this.accessors[i].GetValue(y);
                num = this.comparer.Compare(value, value2);
                // Descending is applied by negating the result, so equal values stay 0 and ties
                // still fall through to the next description.
                if (this.accessors[i].descending)
                {
                    num = -num;
                }
                if (num != 0)
                {
                    break;
                }
            }
            return num;
        }

        /// <summary>
        /// Plain comparers sort the list directly. This comparer sorts wrapped holders instead, so
        /// each item's property values are evaluated once rather than on every comparison.
        /// </summary>
        internal static void SortList(ArrayList list, IComparer comparer)
        {
            SortDescriptionComparer sortComparer = comparer as SortDescriptionComparer;
            if (sortComparer == null)
            {
                list.Sort(comparer);
                return;
            }
            int count = list.Count;
            int num = sortComparer.accessors.Length;
            SortDescriptionComparer.SortItemHolder[] array = new SortDescriptionComparer.SortItemHolder[count];
            for (int i = 0; i < count; i++)
            {
                // Each holder gets one cache slot per sort description.
                array[i].Initialize(list[i], num);
            }
            Array.Sort(array, sortComparer);
            for (int j = 0; j < count; j++)
            {
                list[j] = array[j].GetItem();
            }
        }

        private SortDescriptionComparer.PropertyValueAccessor[] CreateAccessors(SortDescriptionCollection descriptions)
        {
            SortDescriptionComparer.PropertyValueAccessor[] array = new SortDescriptionComparer.PropertyValueAccessor[descriptions.Count];
            for (int i = 0; i < descriptions.Count; i++)
            {
                PropertyPath propertyPath;
                // An empty property name leaves the path null, which compares the item itself.
                if (string.IsNullOrEmpty(descriptions[i].PropertyName))
                {
                    propertyPath = null;
                }
                else
                {
                    propertyPath = new PropertyPath(descriptions[i].PropertyName, new object[0]);
                }
                array[i].sortIndex = i;
                array[i].propertyPath = propertyPath;
                array[i].descending = (descriptions[i].Direction == ListSortDirection.Descending);
            }
            return array;
        }

        private SortDescriptionComparer.PropertyValueAccessor[] accessors;

        private SortDescriptionCollection sortDescriptions;

        private Comparer comparer;

        private struct PropertyValueAccessor
        {
            /// <summary>
            /// Accepts either raw items (direct Compare calls) or boxed holders from SortList; only
            /// holders use the cache.
            /// </summary>
            internal object GetValue(object o)
            {
                SortItemHolder? holder;
                if ((holder = (o as SortItemHolder?)) == null)
                {
                    return this.EvaluatePath(o);
                }
                return this.GetCachedValue(holder.GetValueOrDefault());
            }

            /// <summary>
            /// The holder arrives as an unboxed copy, but its values array is shared by reference,
            /// so a value stored here is seen by later comparisons.
            /// </summary>
            private object GetCachedValue(SortDescriptionComparer.SortItemHolder holder)
            {
                object obj = holder.GetValueAt(this.sortIndex);
                if (obj == DependencyProperty.UnsetValue)
                {
                    object obj2 = this.EvaluatePath(holder.GetItem());
                    holder.SetValueAt(this.sortIndex, obj2);
                    obj = obj2;
                }
                return obj;
            }

            private object EvaluatePath(object item)
            {
                object obj;
                if (this.propertyPath == null)
                {
                    obj = item;
                }
                else
                {
                    // SetContext and GetValue on PropertyPath are reached through
                    // ReflectionHelper. The context returned by SetContext is disposed once the
                    // value has been read.
                    using (ReflectionHelper.InvokeInstanceMethod<IDisposable>(this.propertyPath, "SetContext", new object[]
                    {
                        item
                    }))
                    {
                        obj = ReflectionHelper.InvokeInstanceMethod<object>(this.propertyPath, "GetValue", new object[0]);
                    }
                }
                // Unset and binding-null values become plain null, and Comparer orders null before
                // any other value.
                if (obj == DependencyProperty.UnsetValue || ReflectionHelper.InvokeTypedMethod<BindingExpressionBase, bool>(null, "IsNullValue", new object[] { obj }))
                {
                    obj = null;
                }
                return obj;
            }

            internal int sortIndex;

            internal PropertyPath propertyPath;

            internal bool descending;
        }

        /// <summary>
        /// Slots are filled lazily and in order. Only the next unfilled slot holds UnsetValue, and
        /// slots beyond it stay null until the previous one is set.
        /// </summary>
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
                this.values[0] = DependencyProperty.UnsetValue;
            }

            public object GetValueAt(int index)
            {
                return this.values[index];
            }

            /// <summary>
            /// Compare reads slot i+1 only after slot i, so marking the following slot here is what
            /// makes it look unevaluated when it is first read.
            /// </summary>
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
