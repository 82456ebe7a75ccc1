/*
 * Presents the children of an owner SceneElement as a list of SceneElements without storing them.
 * Every read and write goes to the owner's DocumentNode.Children, and each element is found by
 * mapping its document node through the owner's view model. Every change passes through
 * InsertItem, RemoveItem, SetItem or ClearItems. These check for reentrancy, call the owner's
 * child hooks around the document change where present, and then raise change notifications. While
 * a notification is being raised, any further change throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Telranix.SolneVo.DesignSurface.Models;


namespace Telranix.SolneVo.DesignSurface.ViewModels
{
    /// <summary>
    /// Represents the children of a SceneNode.
    /// </summary>
    /// <remarks>
    /// This implements an observable collection by hacking INotifyCollectionChanged, INotifyPropertyChanged,
    /// and overriding the Collection(T) methods that provide this implementation.
    /// </remarks>
    public class SceneElementChildrenCollection 
        : ISceneElementChildrenCollection
          , INotifyPropertyChanged
          , INotifyCollectionChanged
    {
        #region Private fields

        /// <summary>
        /// Property name reported in PropertyChanged whenever insertion, removal or clearing
        /// changes the count.
        /// </summary>
        private const string CountString = "Count";

        /// <summary>
        /// True only while a PropertyChanged or CollectionChanged handler runs. CheckReentrancy
        /// reads it to refuse changes made from inside a handler.
        /// </summary>
        private bool _raisingEvent;

        private readonly SceneElement _owner;

        #endregion

        #region Const events

        private void CheckReentrancy()
        {
            if (_raisingEvent)
            {
                throw new InvalidOperationException("Cannot change observable collection");
            }
        }
        #endregion
        #region Helper Functions

        public SceneElement ParentSceneNode
        {
            get { return _owner; }
        }
        public DocumentNode ParentDocumentNode
        {
            get { return ParentSceneNode.DocumentNode; }
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// The owner must be initialized before the collection is used, because counting and
        /// indexing go through its DocumentNode and ViewModel.
        /// </summary>
        public SceneElementChildrenCollection(SceneElement parent)
        {
            _owner = parent;
        }

        public int IndexOf(SceneElement item)
        {
            // return index of item in list, otherwise negative number
            return ParentDocumentNode.Children.IndexOf(item.DocumentNode);
        }

        public void Insert(int index, SceneElement item)
        {
            InsertItem(index, item);
        }

        public void RemoveAt(int index)
        {
            RemoveItem(index);
        }

        public SceneElement this[int index]
        {
            get
            {
                // Maps the document node at the index back to its element through the owner's view
                // model, with a new lookup on each access.
                return _owner.ViewModel.GetSceneElement(ParentDocumentNode.Children[index]);
            }
            set
            {
                SetItem(index, value);
            }
        }

        public void Add(SceneElement item)
        {
            // Inserting at Count appends.
            int index = Count;
            InsertItem(index, item);
        }

        public void Clear()
        {
            ClearItems();
        }
        public bool Contains(SceneElement item)
        {
            // search for item with index
            return ParentDocumentNode.Children.Contains(item.DocumentNode);
        }

        public void CopyTo(SceneElement[] array, int arrayIndex)
        {
            // Writes Count elements starting at arrayIndex, fetching each one through the indexer.
            for (int i = 0; i < Count; ++i)
                array[arrayIndex+i] = this[i];
        }

        public int Count
        {
            get
            {
                return ParentDocumentNode.Children.Count;
            }
        }
        public bool IsReadOnly
        {
            get { return false; }
        }


        public bool Remove(SceneElement item)
        {
            // A negative index means the item's document node is not among the children. In that
            // case nothing changes and no event is raised.
            int index = IndexOf(item);
            if (index < 0)
                return false;

            RemoveItem(index);
            return true;
        }

        public IEnumerator<SceneElement> GetEnumerator()
        {
            // Enumerates by index over this collection.
            return new Enumerator<SceneElement>(this);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
        #region INotifyPropertyChanged:PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region INotifyCollectionChanged:CollectionChanged

        protected void ClearItems()
        {
            // Clears the document children directly, without the owner's per-child hooks, and
            // reports the change as a single Reset rather than as one removal per item.
            CheckReentrancy();
            ParentDocumentNode.Children.Clear();
            OnPropertyChanged(CountString);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected void InsertItem(int index, SceneElement item)
        {
            CheckReentrancy();
            // The order matters: the owner, and through it the view model, is told before and
            // after the document change. Listeners are notified only once the document holds the
            // new child.
            ParentSceneNode.OnChildAdding(item);
            ParentDocumentNode.Children.Insert(index, item.DocumentNode);
            ParentSceneNode.OnChildAdded(item);
            OnPropertyChanged(CountString);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected void RemoveItem(int index)
        {
            CheckReentrancy();
            // The element is fetched before removal, while its document node is still at the
            // index, so the hooks and the Remove event receive the same element.
            SceneElement child = this[index];
            ParentSceneNode.OnChildRemoving(child);
            // Removes by document node rather than by index.
            ParentDocumentNode.Children.Remove(child.DocumentNode);
            ParentSceneNode.OnChildRemoved(child);
            OnPropertyChanged(CountString);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, child, index));
        }

        protected void SetItem(int index, SceneElement item)
        {
            CheckReentrancy();
            // A replace is a removal followed by an insertion at the same index, each with its
            // hooks. The count does not change, so only a Replace CollectionChanged is raised.
            SceneElement originalItem = this[index];
            ParentSceneNode.OnChildRemoving(originalItem);
            ParentDocumentNode.Children.Remove(originalItem.DocumentNode);
            ParentSceneNode.OnChildRemoved(originalItem);
            
            ParentSceneNode.OnChildAdding(item);
            ParentDocumentNode.Children.Insert(index, item.DocumentNode);
            ParentSceneNode.OnChildAdded(item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, originalItem, index));
        }

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises a CollectionChanged event to any listeners.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The flag is reset in the finally block, so a handler that throws does not leave the
            // collection locked against changes.
            if (CollectionChanged != null)
            {
                _raisingEvent = true;
                try
                {
                    CollectionChanged(this, e);
                }
                finally
                {
                    _raisingEvent = false;
                }
            }
        }

        #endregion
        #region INotifyCollectionChanged:Tedious

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                _raisingEvent = true;
                try
                {
                    PropertyChanged(this, e); // Send out PropertyChanged event
                }
                finally
                {
                    _raisingEvent = false;
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Private Iterator

        /// <summary>
        /// Index-based enumerator over a list. It holds no copy of the items, so it sees changes
        /// made during enumeration.
        /// </summary>
        private class Enumerator<T> : IEnumerator<T>
        {
            private IList<T> datasource;

            private int currentIndex;

            public Enumerator(IList<T> datasource)
            {
                currentIndex = -1;
                this.datasource = datasource;
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // Moves past null entries and re-reads Count on every step, returning false once
                // the index passes the end. Example: entries [a, null, b] yield a, then b.
                while (++currentIndex < datasource.Count)
                {
                    if (null != datasource[currentIndex])
                        break;
                }
                return currentIndex < datasource.Count;
            }

            public void Reset()
            {
                currentIndex = -1;
            }

            public T Current
            {
                // Reads the source at the current index on every access, so it is valid only after
                // MoveNext has returned true.
                get { return datasource[currentIndex]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }
        }
        #endregion
    }
}
