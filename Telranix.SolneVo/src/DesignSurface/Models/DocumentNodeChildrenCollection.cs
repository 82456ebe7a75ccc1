using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// Collection of children nodes for a given node.
    /// </summary>
    public class DocumentNodeChildrenCollection : IList<DocumentNode>, IList
    {
        /// <summary>
        /// All changes to the children go through the parent's hooks: OnAdding or OnRemoving runs
        /// before the list changes, and OnAdded or OnRemoved runs after it.
        /// </summary>
        private DocumentNode parentNode;
        private IList<DocumentNode> childrenNodes;

        /// <summary>
        /// Creates the collection.
        /// </summary>
        /// <param name="parentNode">The parent node of this collection.</param>
        public DocumentNodeChildrenCollection(DocumentNode parentNode) 
        {
            // Debug.Assert only checks in debug builds. A release build accepts null and fails at
            // the first hook call.
            Debug.Assert(parentNode != null);

            this.parentNode = parentNode;
            this.childrenNodes = new List<DocumentNode>();
        }

        #region IList<DocumentNode> Members

        /// <summary>
        /// Gets the index of an item.
        /// </summary>
        /// <param name="item">Item to retreive the index.</param>
        /// <returns>Index of the item, or -1 if not found.</returns>
        public int IndexOf(DocumentNode item)
        {
            return this.childrenNodes.IndexOf(item);
        }

        /// <summary>
        /// Inserts an element into the collection.
        /// </summary>
        /// <param name="index">Index where to add the item.</param>
        /// <param name="item">Item to add.</param>
        public void Insert(int index, DocumentNode item)
        {
            // The adding hook runs before the insert, so if it throws, the list stays unchanged.
            this.parentNode.OnAddingChild(item);
            this.childrenNodes.Insert(index, item);
            this.parentNode.OnAddedChild(item);
        }

        /// <summary>
        /// Removes the node child at the specified index.
        /// </summary>
        /// <param name="index">The index of the node to remove.</param>
        public void RemoveAt(int index)
        {
            // The child is read first so the hooks still get it after it leaves the list. An
            // out-of-range index throws here, before any hook runs.
            DocumentNode child = this.childrenNodes[index];
            this.parentNode.OnRemovingChild(child);
            this.childrenNodes.RemoveAt(index);
            this.parentNode.OnRemovedChild(child);
        }

        /// <summary>
        /// Node child at the specified index.
        /// </summary>
        /// <param name="index">The index of the node.</param>
        /// <returns>The node child at the given index.</returns>
        public DocumentNode this[int index]
        {
            get
            {
                return this.childrenNodes[index];
            }
            set
            {
                // A replace is reported as the old child's removal plus the new child's addition.
                // Both before-hooks run before the slot changes and both after-hooks run after it.
                // Assigning the same node reports it as removed and added.
                DocumentNode oldItem = this.childrenNodes[index];
                this.parentNode.OnRemovingChild(oldItem);
                this.parentNode.OnAddingChild(value);
                this.childrenNodes[index] = value;
                this.parentNode.OnRemovedChild(oldItem);
                this.parentNode.OnAddedChild(value);
            }
        }

        #endregion

        #region ICollection<DocumentNode> Members

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void Add(DocumentNode item)
        {
            this.parentNode.OnAddingChild(item);
            this.childrenNodes.Add(item);
            this.parentNode.OnAddedChild(item);
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            // The snapshot lets the removed hooks still get every former child once the list is
            // empty. Every removing hook runs before the list is cleared. An empty collection
            // calls no hook.
            List<DocumentNode> childNodes = new List<DocumentNode>(childrenNodes);
            foreach (var childNode in childNodes)
            {
                this.parentNode.OnRemovingChild(childNode);
            }
            this.childrenNodes.Clear();
            foreach (var childNode in childNodes)
            {
                this.parentNode.OnRemovedChild(childNode);
            }
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">Item to find.</param>
        /// <returns>True if the item is found in the collection, False otherwise.</returns>
        public bool Contains(DocumentNode item)
        {
            return this.childrenNodes.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the collection to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from System.Collections.Generic.ICollection`1.
        ///  The System.Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins. </param>
        public void CopyTo(DocumentNode[] array, int arrayIndex)
        {
            this.childrenNodes.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Count of nodes in the collection.
        /// </summary>
        public int Count
        {
            get { return childrenNodes.Count; }
        }

        /// <summary>
        /// Specifies if the collection is read-only.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes a specific item in the collection.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns>True if the item is removed, false otherwise.</returns>
        public bool Remove(DocumentNode item)
        {
            // The check comes first so that an absent item triggers no hook calls. If the node
            // appears twice, only its first occurrence is removed.
            if (this.childrenNodes.Contains(item))
            {
                this.parentNode.OnRemovingChild(item);
                bool result = this.childrenNodes.Remove(item);
                this.parentNode.OnRemovedChild(item);
                return result;
            }

            return false;
        }

        #endregion

        #region IEnumerable<DocumentNode> Members

        /// <summary>
        /// Gets an enumerator for the collection of nodes.
        /// </summary>
        /// <returns>An enumerator for the collection of nodes.</returns>
        public IEnumerator<DocumentNode> GetEnumerator()
        {
            // This returns the list's own enumerator, so adding or removing children while
            // enumerating throws InvalidOperationException.
            return this.childrenNodes.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.childrenNodes.GetEnumerator();
        }

        #endregion

        #region ICollection Membres
        public void CopyTo(Array array, int index)
        {
            // Items are copied one by one through the indexer. The target array needs room for
            // Count elements starting at index.
            for (Int32 i = 0; i < this.Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public Boolean IsSynchronized => false;
        public Object SyncRoot => this;

        #endregion

        #region IList Membres
        /// <summary>
        /// These untyped members cast to DocumentNode, so a value of another type throws
        /// InvalidCastException. Null passes the cast.
        /// </summary>
        public Int32 Add(Object value)
        {
            // The index is captured before adding because the new item goes at the end: with 3
            // children this returns 3.
            Int32 index = Count;
            Add((DocumentNode)value);

            return index;
        }

        public Boolean Contains(Object value)
        {
            return Contains((DocumentNode)value);
        }

        public Int32 IndexOf(Object value)
        {
            return IndexOf((DocumentNode)value);
        }

        public void Insert(Int32 index, Object value)
        {
            Insert(index, (DocumentNode)value);
        }

        public Boolean IsFixedSize => false;

        public void Remove(Object value)
        {
            Remove((DocumentNode)value);
        }

        Object IList.this[Int32 index]
        {
            get { return this[index]; }
            set { this[index] = (DocumentNode)value; }
        }
        #endregion
    }
}
