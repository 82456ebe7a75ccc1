using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Converts a collection of one type to a collection of another.
    /// </summary>
    /// <remarks>
    /// Changes are forwarded automatically only when the source collection implements INotifyCollectionChanged.
    /// </remarks>
    public abstract class ObservableCollectionConverter<TSource, TDest> : DeferrableObservableCollection<TDest>
    {
        /// <summary>
        /// Convert given value.
        /// </summary>
        protected abstract TDest Convert(TSource value);

        public ObservableCollectionConverter(IEnumerable<TSource> source)
        {
            // Virtual CopyCollection and abstract Convert run here, before any derived constructor
            // body. Overrides must not depend on fields set there.
            this.CopyCollection(source, this);
            
            // try to listen for changes
            if(source is INotifyCollectionChanged)
                ((INotifyCollectionChanged)source).CollectionChanged += new NotifyCollectionChangedEventHandler(sourceCollection_CollectionChanged); 
        }

        /// <summary>
        /// performs a copy of the source to destination.  the default operation clears the destination first.
        /// those wanting to just append to the destination may wish to override.
        /// </summary>
        protected virtual void CopyCollection(IEnumerable<TSource> source, DeferrableObservableCollection<TDest> destination)
        {
            // Clear always raises Reset, so with the deferral listeners receive exactly one Reset
            // for the whole copy.
            using (destination.DeferRefresh())
            {
                destination.Clear();

                foreach (TSource sourceItem in source)
                    destination.Add(this.Convert(sourceItem));
            }
        }

        private void sourceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // sender is the source collection. The Reset case re-copies from it.
            this.ForwardCollectionChanged((IEnumerable<TSource>)sender, this, e);
        }

        /// <summary>
        /// a method to forward collection changed events. 
        /// in most cases an implementer wont need to override this one.
        /// </summary>
        protected virtual void ForwardCollectionChanged(IEnumerable<TSource> source, DeferrableObservableCollection<TDest> destination, NotifyCollectionChangedEventArgs args)
        {
            using (destination.DeferRefresh())
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:

                        using (destination.DeferRefresh())
                        {
                            // Assumes the destination mirrors the source position for position, so
                            // source indexes apply directly.
                            int targetIndex = args.NewStartingIndex;
                            foreach (TSource item in args.NewItems)
                                destination.Insert(targetIndex++, this.Convert(item));
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        {
                            int count = args.OldItems.Count;
                            int index = args.OldStartingIndex;
                            destination.RemoveRange(index, count);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        // Handles Replace as a single-item change at NewStartingIndex.
                        destination[args.NewStartingIndex] = this.Convert((TSource)args.NewItems[0]);
                        break;
                    case NotifyCollectionChangedAction.Move:
                        destination.Move(args.OldStartingIndex, args.NewStartingIndex);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset rebuilds the destination from the source's current contents.
                        this.CopyCollection(source, destination);
                        break;
                }
            }
        }

    }
}
