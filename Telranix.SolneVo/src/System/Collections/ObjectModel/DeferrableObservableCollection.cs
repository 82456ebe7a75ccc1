/*
 * Observable collection that holds back change notifications while any defer scope is open. During
 * that time each CollectionChanged event is queued instead of raised. When the outermost scope
 * closes, a single queued event is raised as it is, and several are collapsed into one Reset.
 * Scopes nest through a counter, so range inserts and removes made inside an outer scope join that
 * outer batch. Each DeferRefresh result must be disposed to bring the counter back to zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// An observable collection that can defer change notifications until requested.
    /// </summary>
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Number of defer scopes currently open; notifications are queued whenever it is above
        /// zero.
        /// </summary>
        private int _deferCount = 0;
        /// <summary>
        /// Events queued while deferred, in the order they happened; cleared after each flush.
        /// </summary>
        private readonly List<NotifyCollectionChangedEventArgs> _deferredEvents;

        public void AddRange(ICollection<T> collection)
        {
            this.InsertRange(this.Count, collection);
        }

        public void InsertRange(int index, ICollection<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            if (index < 0 || index > this.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            // An empty collection opens no scope, so nothing is queued or raised.
            if (collection.Count > 0)
            {
                using (this.DeferRefresh())
                {
                    // index advances after each insert, so items keep their order: inserting {a,
                    // b} at 2 puts a at 2 and b at 3.
                    foreach (T t in collection)
                        this.Insert(index++, t);
                }
            }
        }

        public void RemoveRange(int index, int count)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));
            // Checks that the range fits inside the collection: with Count 5 and index 3, at most
            // 2 items can be removed.
            if ((this.Count - index) < count)
                throw new ArgumentException("Argument_InvalidOffLen");

            if (count > 0)
            {
                using (this.DeferRefresh())
                {
                    // Removing at the same index repeatedly works because each removal shifts the
                    // following items down into that slot.
                    for (;count > 0; count--)
                        this.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Return true if change notifications are currently deferred.
        /// </summary>
        protected bool IsRefreshDeferred
        {
            get
            {
                return _deferCount > 0;
            }
        }

        /// <summary>
        /// Raise CollectionChanged event to any listeners.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsRefreshDeferred)
                _deferredEvents.Add(e);
            else
                base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Defers refresh events until IDisposable has returned.
        /// </summary>
        /// <returns>An IDisposable that on disposal, starts raising notification again.</returns>
        public virtual IDisposable DeferRefresh()
        {
            _deferCount++;
            return new DeferHelper(this);
        }

        private void EndDeferRefresh()
        {
            _deferCount--;

            if (_deferCount == 0 && _deferredEvents.Count > 0)
            {
                // One queued event already describes the change exactly and is passed on
                // unchanged. Several are replaced by one Reset, so listeners must re-read the
                // whole collection.
                if (_deferredEvents.Count == 1)
                    base.OnCollectionChanged(_deferredEvents[0]);
                else
                    base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                _deferredEvents.Clear();
            }
        }

        public DeferrableObservableCollection()
        {
            _deferredEvents = new List<NotifyCollectionChangedEventArgs>();
        }

        class DeferHelper : IDisposable
        {
            DeferrableObservableCollection<T> _source;

            public DeferHelper(DeferrableObservableCollection<T> source)
            {
                _source = source;
            }

            #region IDisposable Members

            public void Dispose()
            {
                //we don't need finalization routine since we will always dispose this
                GC.SuppressFinalize(this);

                // Clearing _source makes a second Dispose do nothing, so the counter drops only
                // once per scope.
                if (_source != null)
                {
                    _source.EndDeferRefresh();
                    _source = null;
                }
            }

            #endregion
        }
    }
}
