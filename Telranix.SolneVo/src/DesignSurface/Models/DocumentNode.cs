/*
 * Tree node for the layer list: it pairs a SceneElement with visibility, lock and name state. Each
 * new node is named from a per-type counter that all instances share. Children live in a
 * DocumentNodeChildrenCollection owned by the node, and the add/remove hooks keep each child's
 * ParentNode in step. A breadth-first iterator walks the whole subtree, and a second iterator
 * yields a node followed by its direct children. Defaults come from SetDefaults, which both
 * SetDefaultAttributes and DeserializeDefaultValues call.
 */
using Telranix.SolneVo.Core;
using System.ComponentModel;
using Telranix.SolneVo.DesignSurface.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// DocumentNode is the minimal element of the scene: an element regarding a specific typeof SceneNode displayed in the LayerView.
    /// </summary>
    public class DocumentNode
    {
        /// <summary>
        /// Counts constructions per runtime type and is never decremented, so numbering keeps
        /// rising for the life of the process; static and shared by every node.
        /// </summary>
        public static Dictionary<Type, int> s_instanceDict = new Dictionary<Type, int>();

        private DocumentNode m_parentNode;
        private DocumentNodeChildrenCollection m_children;  
        private SceneElement m_sceneNode;
        private bool m_isVisible;
        private bool m_isLocked;
        private string m_name;

        #region Construction

        public DocumentNode()
        {
            m_isVisible = true;
            // The collection is given this node as its owner.
            m_children = new DocumentNodeChildrenCollection(this);
            int instanceCount;

            // The first node of a type starts at 1 and each later one increments, so three nodes
            // of one type get 1, 2 and 3.
            if (!s_instanceDict.TryGetValue(this.GetType(), out instanceCount))
            {
                instanceCount = 1;
                s_instanceDict.Add(this.GetType(), instanceCount);
            }
            else
            {
                 instanceCount++;
                 s_instanceDict[this.GetType()] = instanceCount;
            }
            
            // Strips "DocumentNode" from the type name, so the second TextDocumentNode is named
            // "Text 2". The counter advances on every construction, even when Name is assigned
            // afterwards, as when JSON loading sets properties after the default constructor.
            Name = $"{this.GetType().Name.Replace("DocumentNode", "")} {instanceCount}";
        }

        #endregion

        /// <summary>
        /// SceneNode is excluded from JSON and from designer serialization.
        /// </summary>
        [JsonIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual SceneElement SceneNode 
        {
            get { return m_sceneNode; }
            set { m_sceneNode = value; }
        }

        /// <summary>
        /// Excluded from JSON, so the tree is written downward through Children; the private setter
        /// means only the child hooks below change it.
        /// </summary>
        [JsonIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DocumentNode ParentNode
        {
            get { return m_parentNode; }
            private set { m_parentNode = value; }
        }

        public virtual DocumentNodeChildrenCollection Children
        {
            get { return m_children; }
        }

        public virtual void OnAddingChild(DocumentNode child) 
        {
            Guard.CheckForNull(child, "child");
        }

        public virtual void OnAddedChild(DocumentNode child) 
        {
            Guard.CheckForNull(child, "child");
            // The parent link is set only once the child has been added.
            child.ParentNode = this;
        }

        public virtual void OnRemovingChild(DocumentNode child) 
        {
            Guard.CheckForNull(child, "child");
            // Cleared before the removal, so ParentNode is already null when OnRemovedChild runs.
            child.ParentNode = null;
        }

        public virtual void OnRemovedChild(DocumentNode child) 
        {
            Guard.CheckForNull(child, "child");
        }

        public virtual void UpdateDefaultValues() {  }

        /// <summary>
        /// Reaches the same SetDefaults override as SetDefaultAttributes, giving deserialization
        /// its own entry point.
        /// </summary>
        internal void DeserializeDefaultValues()
        {
            SetDefaults();
        }

        /// <summary>
        /// Empty in the base; subclasses override it to fill in their defaults.
        /// </summary>
        protected virtual void SetDefaults() {  }

        /// <summary>
        /// Gives a newly created node its default values (see DocumentNodeFactory).
        /// </summary>
        public void SetDefaultAttributes()
        {
            SetDefaults();
        }

        /// <summary>
        /// Matches the true the constructor assigns.
        /// </summary>
        [DefaultValue(true)]
        public bool IsVisible 
        {
            get { return m_isVisible; }
            set { m_isVisible = value; }
        }

        /// <summary>
        /// Matches the field's default of false.
        /// </summary>
        [DefaultValue(false)]
        public bool IsLocked
        {
            get { return m_isLocked; }
            set { m_isLocked = value; }
        }

        public string Name 
        {
            get { return m_name; }
            set { m_name = value; }
        }

        #region Children 

        public IEnumerable<DocumentNode> GetDescendants()
        {
            // Breadth-first order always yields the node itself first, so Skip(1) leaves only the
            // descendants.
            return GetDescendantsAndSelf().Skip(1);
        }

        public IEnumerable<DocumentNode> GetDescendantsAndSelf()
        {
            return GetDescendantsAndSelfIterator();
        }

        #endregion

        #region Helper methods.

        public IEnumerable<DocumentNode> GetDescendantsAndSelfIterator()
        {
            // The -2 is replaced by 0 in GetEnumerator; MoveNext handles only states 0 and 1, so
            // this object has to be enumerated through GetEnumerator, as foreach and LINQ do.
            return new DescendantsAndSelfIterator(this, -2);
        }

        #endregion

        #region Iterator

        /// <summary>
        /// Breadth-first walk driven by a queue: for root R with children A and B, where A has
        /// child C, it yields R, A, B, C. A node's children are read only when the item after it is
        /// requested.
        /// </summary>
        public sealed class DescendantsAndSelfIterator : IEnumerable<DocumentNode>, IEnumerator<DocumentNode>
        {
            private DocumentNode m_node;
            private DocumentNode m_current;

            private int state;

            private Queue<DocumentNode> m_open;

            public DescendantsAndSelfIterator(DocumentNode node, int state)
            {
                m_node = node;
                this.state = state;
            }

            public IEnumerator<DocumentNode> GetEnumerator()
            {
                // Restarts from the beginning and hands back this same object, so two enumerations
                // of one instance share one queue and position.
                state = 0;
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator() 
            {
                return GetEnumerator();
            }

            DocumentNode IEnumerator<DocumentNode>.Current
            {
                get { return m_current; }
            }


            void IDisposable.Dispose() { }

            object IEnumerator.Current
            {
                get { return m_current; }
            }

            bool IEnumerator.MoveNext()
            {
                switch (state)
                {
                    // The first call seeds the queue with the start node.
                    case 0:
                        state = -1;
                        m_open = new Queue<DocumentNode>();
                        m_open.Enqueue(m_node);
                        break;
                    // State 1 means m_current was just yielded: its children are queued behind the
                    // nodes already waiting, which produces level order.
                    case 1:
                        state = -1;
                        foreach (DocumentNode child in m_current.Children)
                        {
                            m_open.Enqueue(child);
                        }
                        break;
                }

                // An empty queue ends the walk with state left at -1, so any later call also
                // returns false.
                if (m_open.Count > 0)
                {
                    m_current = m_open.Dequeue();
                    state = 1;
                    return true;
                }

                return false;
            }

            void IEnumerator.Reset()
            {
                // Restarting is done through GetEnumerator instead.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Yields the node, then its direct children by index, without descending further: for a
        /// node with two children it gives the node, Children[0], Children[1], then false.
        /// </summary>
        public sealed class ChildrenAndSelfIterator : IEnumerable<DocumentNode>, IEnumerator<DocumentNode>
        {
            private DocumentNode m_node;
            private DocumentNode m_current;

            private int state;
            private int m_childrenCount;
            private int m_i;

            public ChildrenAndSelfIterator(DocumentNode node, int state)
            {
                m_node = node;
                this.state = state;
            }

            public IEnumerator<DocumentNode> GetEnumerator()
            {
                state = 0;
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            DocumentNode IEnumerator<DocumentNode>.Current
            {
                get { return m_current; }
            }


            void IDisposable.Dispose() { }

            object IEnumerator.Current
            {
                get { return m_current; }
            }

            bool IEnumerator.MoveNext()
            {
                switch (state)
                {
                    case 0:
                        m_current = m_node;
                        state = 1;
                        return true;
                    case 1:
                        // The child count is read once, when the first child is requested; each
                        // child is still fetched by index.
                        m_childrenCount = m_node.Children.Count;
                        m_i = 0;
                        break;
                    case 2:
                        ++m_i;
                        break;
                }

                if (m_i < m_childrenCount)
                {
                    m_current = m_node.Children[m_i];
                    state = 2;
                    return true;
                }

                // After the end the state stays 2, so further calls push m_i past the count and
                // keep returning false.
                return false;
            }

            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
