/*
 * Presents a parent SceneElement's children as a live list that stores nothing itself. It reads
 * and writes the parent DocumentNode's Children, turning each node back into a SceneElement
 * through the parent's view model. All changes pass through InsertItem, RemoveItem, SetItem or
 * ClearItems. These call the parent's adding/removing hooks around the node change and then raise
 * change notifications. A flag set while notification handlers run makes any change from inside a
 * handler throw InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    public class SceneElementChildrenCollection : ISceneElementChildrenCollection, INotifyCollectionChanged
    {
        public SceneElementChildrenCollection(SceneElement parent)
        {
            ParentSceneNode = parent;
        }

        /// <summary>
        /// Remove treats a negative result as not found.
        /// </summary>
        public int IndexOf(SceneElement item) => ParentDocumentNode.Children.IndexOf(item.DocumentNode);

        public void Insert(int index, SceneElement item) => InsertItem(index, item);

        public void RemoveAt(int index) => RemoveItem(index);

        public SceneElement this[int index]
        {
            // Each read asks the view model for the element matching the node; nothing is cached
            // here.
            get => ParentSceneNode.ViewModel.GetSceneElement(ParentDocumentNode.Children[index]);
            set => SetItem(index, value);
        }

        public void Add(SceneElement item)
        {
            // Count taken before inserting makes the insert an append at the end.
            var index = Count;

            InsertItem(index, item);
        }

        public void Clear() => ClearItems();

        public bool Contains(SceneElement item) => ParentDocumentNode.Children.Contains(item.DocumentNode);

        public void CopyTo(SceneElement[] array, int arrayIndex)
        {
            // The target array needs room for Count items starting at arrayIndex.
            for (var i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        public int Count => ParentDocumentNode.Children.Count;

        public bool IsReadOnly => false;

        public bool Remove(SceneElement item)
        {
            var i = IndexOf(item);

            if (i < 0)
                return false;

            RemoveItem(i);

            return true;
        }

        public IEnumerator<SceneElement> GetEnumerator() => new SceneElementEnumerator<SceneElement>(this);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public SceneElement ParentSceneNode { get; }

        public DocumentNode ParentDocumentNode => ParentSceneNode.DocumentNode;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void ClearItems()
        {
            CheckReentrancy();

            // No per-child removing or removed hooks run here; listeners get a single Reset
            // instead.
            ParentDocumentNode.Children.Clear();

            OnPropertyChanged(nameof(Count));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected void InsertItem(int index, SceneElement item)
        {
            CheckReentrancy();

            // The adding hook runs before the node joins Children, and the added hook runs after.
            ParentSceneNode.OnChildAdding(item);

            ParentDocumentNode.Children.Insert(index, item.DocumentNode);

            ParentSceneNode.OnChildAdded(item);

            OnPropertyChanged(nameof(Count));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected void RemoveItem(int index)
        {
            CheckReentrancy();

            // The element is fetched before removal, because afterward the index no longer maps to
            // it and the event arguments need it.
            var item = this[index];

            ParentSceneNode.OnChildRemoving(item);

            ParentDocumentNode.Children.Remove(item.DocumentNode);

            ParentSceneNode.OnChildRemoved(item);

            OnPropertyChanged(nameof(Count));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected void SetItem(int index, SceneElement item)
        {
            CheckReentrancy();

            // The replacement is a removal then an insert at the same index. Count is unchanged,
            // so no Count notification is raised.
            var oldItem = this[index];

            ParentSceneNode.OnChildRemoving(oldItem);
            ParentDocumentNode.Children.Remove(oldItem.DocumentNode);
            ParentSceneNode.OnChildRemoved(oldItem);

            ParentSceneNode.OnChildAdding(item);
            ParentDocumentNode.Children.Insert(index, item.DocumentNode);
            ParentSceneNode.OnChildAdded(item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        /// <summary>
        /// True only while a CollectionChanged or PropertyChanged handler runs.
        /// </summary>
        private bool _blockReentrancyCount;

        private void CheckReentrancy()
        {
            if (_blockReentrancyCount)
                throw new InvalidOperationException("Cannot change observable collection");
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                // The flag is raised before handlers run, and finally clears it even if a handler
                // throws.
                _blockReentrancyCount = true;
                try
                {
                    CollectionChanged(this, e);
                }
                finally
                {
                    _blockReentrancyCount = false;
                }
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                _blockReentrancyCount = true;
                try
                {
                    PropertyChanged(this, e);
                }
                finally
                {
                    _blockReentrancyCount = false;
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private sealed class SceneElementEnumerator<T> : IEnumerator<T>
        {
            private IList<T> _items;
            private int _index;

            public SceneElementEnumerator(IList<T> items)
            {
                _index = -1;
                _items = items;
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// The enumerator reads the live list by index and re-checks Count on each step,
            /// skipping null entries. For example, [a, null, b] yields a then b.
            /// </summary>
            public bool MoveNext()
            {
                _index++;

                while (_index < _items.Count)
                {
                    if (_items[_index] != null)
                        break;

                    _index++;
                }

                return _index < _items.Count;
            }

            public void Reset()
            {
                _index = -1;
            }

            public T Current => _items[_index];

            object IEnumerator.Current => Current;
        }
    }
}
