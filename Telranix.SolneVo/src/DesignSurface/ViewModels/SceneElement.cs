/*
 * Wraps a DocumentNode as an element of a SceneViewModel and builds tree navigation from the
 * document tree. ParentNode maps the document node's parent back through
 * ViewModel.GetSceneElement, and subclasses supply Children. Initialize must run first: it sets
 * the view model and document node that the navigation and property members read, and it registers
 * this element as the node's SceneNode. Document-order comparison collects each element's ancestor
 * chain and compares the two chains level by level from the root down, using sibling index.
 * Property changes raised between BeginEdit and EndEdit are queued and raised once, on EndEdit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Models;

namespace Telranix.SolneVo.DesignSurface.ViewModels
{
	/// <summary>
	/// Base class for all ViewModels.
	/// </summary>
	public abstract class SceneElement : DisposableNotificationObject, IComparable
	{
		#region Private fields

		/// <summary>
		/// Set only by Initialize. Null means the element is not attached, which IsAttached and the
		/// child hooks test.
		/// </summary>
		private SceneViewModel _viewModel;
		private DocumentNode _documentNode;
		private bool _inEdit;
		/// <summary>
		/// Names of properties whose notification was raised during an edit. Each name is kept
		/// once, and EndEdit flushes and clears the list.
		/// </summary>
		private readonly List<string> _pendingPropertyUpdates = new List<string>();

		#endregion

		#region Comparison

		/// <summary>
		/// Capacity of the two shared scratch arrays used by CompareToSceneElement. It grows by
		/// half whenever an ancestor chain fills it, for example from 500 to 750.
		/// </summary>
		static int checklistSize = 500;
		/// <summary>
		/// These static arrays are shared by every call and instance. CompareToSceneElement fills
		/// them with ancestor chains and nulls the used slots before it returns.
		/// </summary>
		static SceneElement[] ourNodeList1 = new SceneElement[checklistSize];
		static SceneElement[] ourNodeList2 = new SceneElement[checklistSize];

		/// <summary>
		/// Nulls the first len1 and len2 slots so the scratch arrays do not keep elements alive
		/// between comparisons.
		/// </summary>
		static void ClearNodeLists(int len1, int len2)
		{
			for (int i = 0; i < len1; i++)
			{
				ourNodeList1[i] = null;
			}
			for (int i = 0; i < len2; i++)
			{
				ourNodeList2[i] = null;
			}
		}

		/// <summary>
		/// Index of this element in the collection that holds it.
		/// </summary>
		public int ChildIndex
		{
			// Requires a parent. The index comes from the parent's children collection, which
			// searches its DocumentNode list.
			get { return ParentNode.Children.IndexOf(this); }
		}

		/// <summary>
		/// Orders two nodes found at the same depth of their ancestor chains by their position
		/// among siblings. For example, siblings at child index 2 and 5 give -1. A node without a
		/// parent gets index -1. When the indexes match, the result is 0 if both nodes are
		/// disposed, -1 if only source is disposed, and 1 otherwise.
		/// </summary>
		static int InternalCompare(SceneElement source, SceneElement target)
		{
			if (source == target)
			{
				return 0;
			}
			if (source.ViewModel != null && target.ViewModel != null && source.ViewModel != target.ViewModel)
			{
				// No ordering across different SceneViewModels.
				return 1;
			}
			if (source.ParentNode != null && source.ParentNode.IsDisposed && target.ParentNode != null && target.ParentNode.IsDisposed)
			{
				// Cannot order detached nodes.
				return 0;
			}
			int index1 = source.ParentNode != null ? source.ChildIndex : -1;
			int index2 = target.ParentNode != null ? target.ChildIndex : -1;

			if (index1 == index2)
			{
				if (source.IsDisposed && target.IsDisposed)
				{
					return 0;
				}
				if (source.IsDisposed)
				{
					return -1;
				}
				return 1;
			}

			return index1 < index2 ? -1 : 1;
		}

		// compares nodes based on tree-stucture (sibling list and parent-child hierarchy)
		public static int CompareToSceneElement(SceneElement lhs, SceneElement rhs, out SceneElement lastCommonAncestor)
		{
			// Returns -1 when lhs comes before rhs in document order, 1 when it comes after, and 0
			// when the two are equal or cannot be ordered. It reports the deepest shared ancestor
			// through lastCommonAncestor, which stays null when none is found. An ancestor sorts
			// before its descendants.
			lastCommonAncestor = null;

			if (lhs == rhs)
			{
				lastCommonAncestor = lhs;
				return 0;
			}
			if (lhs.ViewModel != null && rhs.ViewModel != null && lhs.ViewModel != rhs.ViewModel)
			{
				// No ordering across different SceneViewModels.
				return 1;
			}
			// Collects lhs and its ancestors into ourNodeList1, deepest first. If rhs appears on
			// the way up, lhs is its descendant and comes after it, so the result is 1 unless rhs
			// is disposed.
			SceneElement source = lhs;
			int len1 = 0;
			while (source != null)
			{
				if (source == rhs)
				{
					lastCommonAncestor = rhs;
					for (int i = 0; i < len1; i++)
					{
						ourNodeList1[i] = null;
					}
					return lastCommonAncestor.IsDisposed ? 0 : 1;
				}
				// Grows both scratch arrays by half and copies the used part of list 1. List 2 is
				// still empty here, so nothing needs copying into it.
				if (len1 == checklistSize)
				{
					checklistSize = (checklistSize * 3) / 2;
					SceneElement[] tmp1 = new SceneElement[checklistSize];
					SceneElement[] tmp2 = new SceneElement[checklistSize];
					for (int i = 0; i < len1; i++)
					{
						tmp1[i] = ourNodeList1[i];
					}
					ourNodeList1 = tmp1;
					ourNodeList2 = tmp2;
				}
				ourNodeList1[len1++] = source;
				source = source.ParentNode;
			}

			// Collects rhs and its ancestors into ourNodeList2. Meeting lhs on the way up means
			// rhs is its descendant, so the result is -1 unless lhs is disposed.
			SceneElement target = rhs;
			int len2 = 0;
			while (target != null)
			{
				if (target == lhs)
				{
					lastCommonAncestor = lhs;
					ClearNodeLists(len1, len2);
					return lastCommonAncestor.IsDisposed ? 0 : -1;
				}
				if (len2 == checklistSize)
				{
					checklistSize = (checklistSize * 3) / 2;
					SceneElement[] tmp1 = new SceneElement[checklistSize];
					SceneElement[] tmp2 = new SceneElement[checklistSize];
					for (int i = 0; i < len1; i++)
					{
						tmp1[i] = ourNodeList1[i];
					}
					for (int i = 0; i < len2; i++)
					{
						tmp2[i] = ourNodeList2[i];
					}
					ourNodeList1 = tmp1;
					ourNodeList2 = tmp2;
				}
				ourNodeList2[len2++] = target;
				target = target.ParentNode;
			}
			// Walks both chains from their roots downward and clears each slot as it is read.
			// Matching nodes move the common ancestor down. The first pair of different nodes
			// decides the order by sibling index. Example: for lhs A/B/D and rhs A/C, where B is
			// child 0 and C is child 1 of A, A matches A, then B against C gives -1.
			while (len1 > 0 && len2 > 0)
			{
				var x = ourNodeList1[--len1];
				ourNodeList1[len1] = null;
				var y = ourNodeList2[--len2];
				ourNodeList2[len2] = null;

				var level = InternalCompare(x, y);
				if (level != 0)
				{
					ClearNodeLists(len1, len2);
					return level;
				}
				if (x == y)
				{
					lastCommonAncestor = x;
				}
				else if (x.IsDisposed && y.IsDisposed)
				{
					ClearNodeLists(len1, len2);
					return 0;
				}
			}
			ClearNodeLists(len1, len2);
			// Every compared level matched, so the element with chain left over sorts after the
			// other: a leftover lhs chain gives 1, a leftover rhs chain gives -1.
			if (len1 > 0)
			{
				return 1;
			}
			return len2 > 0 ? -1 : 0;
		}

		// By construction, any two objects of thesame class are
		// comparable. However, the two objects may not share a common
		// ancestor, in which case they cannot be ordered.
		// The ordering is in DocumentOrder.
		public int CompareTo(Object obj)
		{
			// Null sorts before any element. An object that is not a SceneElement throws.
			if (obj == null)
			{
				return 1;
			}
			SceneElement node = obj as SceneElement;
			if (node == null)
			{
				throw new ArgumentException("SceneElementInvalidCompare");
			}
			if (this == obj)
			{
				return 0;
			}

			// Builds both ancestor chains, self first, in fresh lists. This path leaves the shared
			// scratch arrays alone and does not track a common ancestor. When one node is an
			// ancestor of the other, the chain-length check at the end decides. Example: comparing
			// B, a child of root A, with A, the roots match, one level of B's chain remains, and
			// the result is 1.
			var uppersA = new List<SceneElement>();
			var ownersB = new List<SceneElement>();

			uppersA.Add(this);
			ownersB.Add(node);

			SceneElement p = ParentNode;
			while (p != null)
			{
				uppersA.Add(p);
				p = p.ParentNode;
			}

			p = node.ParentNode;
			while (p != null)
			{
				ownersB.Add(p);
				p = p.ParentNode;
			}
			// order the parents
			int len1 = uppersA.Count;
			int len2 = ownersB.Count;
			// Compares from the roots down. The first level whose nodes differ in sibling index
			// decides the result.
			while (len1 > 0 && len2 > 0)
			{
				var x = uppersA[--len1];
				var y = ownersB[--len2];
				int order = InternalCompare(x, y);
				if (order != 0)
				{
					return order;
				}
			}
			if (len1 > 0)
			{
				return 1;
			}
			return len2 > 0 ? -1 : 0;
		}
		#endregion

		#region Initialize Methods
		/// <summary>
		/// Binds this element to a document node of the given view model. It throws when the node
		/// is already bound to an element of the same view model, or when the view model reports
		/// the node as external. The fields and the node's SceneNode back-reference are set before
		/// OnInitialized, so overrides can already use ViewModel, DocumentNode and ParentNode.
		/// </summary>
		internal virtual void Initialize(SceneViewModel viewModel, DocumentNode node)
		{
			var sceneNode = node.SceneNode;
			if (sceneNode != null && sceneNode.ViewModel == viewModel)
			{
				throw new InvalidOperationException("DocumentNodeIsAlreadyAssociatedWithASceneNode");
			}

			// Can't use this DocumentNode if it comes from another SceneViewModel instance
			if (viewModel.IsExternal(node))
			{
				throw new InvalidOperationException("DocumentNodeIsFromADifferentDocument");
			}

            _viewModel = viewModel;
			_documentNode = node;
			_documentNode.SceneNode = this;

			OnInitialized();
		}

		/// <summary>
		/// Hook for subclasses, called at the end of Initialize. The base version does nothing.
		/// </summary>
		protected virtual void OnInitialized()
		{
		}
		public bool IsAttached
		{
			get { return _viewModel != null; }
		}

		#endregion
		#region Remove methods

		/// <summary>
		/// Each of the four child hooks forwards to the view model only when the element is
		/// attached; before Initialize, changes pass without notice. The children collection calls
		/// these hooks around each document change.
		/// </summary>
		public virtual void OnChildAdding(SceneElement child)
		{
			if (IsAttached)
			{
				ViewModel.OnNodeAdding(this, child);
			}
		}
		public virtual void OnChildAdded(SceneElement child)
		{
			if (IsAttached)
			{
				ViewModel.OnNodeAdded(this, child);
			}
		}
		public virtual void OnChildRemoving(SceneElement child)
		{
			if (IsAttached)
			{
				ViewModel.OnNodeRemoving(this, child);
			}
		}
		public virtual void OnChildRemoved(SceneElement child)
		{
			if (IsAttached)
			{
				ViewModel.OnNodeRemoved(this, child);
			}
		}

		/// <summary>
		/// Requires a parent. Going through the parent's Children collection makes the removing and
		/// removed hooks and the collection events fire.
		/// </summary>
		public void Remove()
		{
			ParentNode.Children.Remove(this);
		}
		#endregion
		#region Common sceneElement Properties

		// Common sceneElement Properties
		public abstract ISceneElementChildrenCollection Children { get; }

		public virtual bool IsWritable
		{
			get { return false; }
		}

		public virtual bool CanLock
		{
			get { return false; }
		}

		public virtual bool CanHide
		{
			get { return false; }
		}

		/// <summary>
		/// Like IsLocked and Name, this reads and writes the document node directly. A notification
		/// is raised only on an actual change, and during an edit it is held until EndEdit.
		/// </summary>
		public bool IsVisible
		{
			get { return DocumentNode.IsVisible; }
			set
			{
				if (DocumentNode.IsVisible != value)
				{
					DocumentNode.IsVisible = value;
					RaisePropertyChanged("IsVisible");
				}
			}
		}

		public bool IsLocked
		{
			get { return DocumentNode.IsLocked; }
			set
			{
				if (DocumentNode.IsLocked != value)
				{
					DocumentNode.IsLocked = value;
					RaisePropertyChanged("IsLocked");
				}
			}
		}

		public string Name
		{
			get { return DocumentNode.Name; }
			set
			{
				if (DocumentNode.Name != value)
				{
					DocumentNode.Name = value;
					RaisePropertyChanged("Name");
				}
			}
		}

		#region Selectable

		public virtual bool IsSelectable
		{
			get
            {
                // A locked element is not selectable unless a subclass overrides this.
                if (IsLocked)
                    return false;
                return true;
            }
		}

        public virtual bool IsDropTarget
        {
            get
            {
                return false;
            }
        }

		public virtual bool IsVisibleOnArtboard
		{
			get { return false; }
		}

		/// <summary>
		/// Requires IsSelectable. A root or design root then qualifies only when the matching flag
		/// allows it, and the result is IsVisibleOnArtboard. Example: a selectable root that is not
		/// a design root returns false when includeRoot is false, even if it is visible on the
		/// artboard.
		/// </summary>
		public virtual bool GetIsVisuallySelectable(bool includeRoot, bool includeDesignRoot)
		{
			if (IsSelectable)
			{
				if ((!IsRoot && !IsDesignRoot) || (IsRoot && includeRoot) || (IsDesignRoot && includeDesignRoot))
				{
					return IsVisibleOnArtboard;
				}
			}
			return false;
		}

		public virtual bool IsRoot
		{
			get { return false; }
		}

		public virtual bool IsDesignRoot
		{
			get { return false; }
		}

		public virtual bool IsVisuallySelectable
		{
			get { return false; }
		}

		#endregion
		#region Children/Descendants/Siblings

		/// <summary>
		/// Brute force list of all the children
		/// </summary>
		/// <returns></returns>
		public IEnumerable<SceneElement> GetChildren()
		{
			// Lazy. The first item of GetChildrenAndSelf is this element, so skipping one item
			// leaves the direct children.
			return GetChildrenAndSelf().Skip(1);
		}
		/// <summary>
		/// List of this node followed by its children
		/// </summary>
		/// <returns></returns>
		public IEnumerable<SceneElement> GetChildrenAndSelf()
		{
			return ChildrenAndSelfIterator(this);
        }
		/// <summary>
		/// Yields the node itself, then reads Count once and yields each child by index through the
		/// children collection's indexer.
		/// </summary>
		static IEnumerable<SceneElement> ChildrenAndSelfIterator(SceneElement node)
		{
            yield return node;
            var count = node.Children.Count;
            for (int index = 0; index < count; index++)
            {
                yield return node.Children[index];
            }
        }

		/// <summary>
		/// Brute force list of all the decendants
		/// </summary>
		/// <returns></returns>
		public IEnumerable<SceneElement> GetDescendants()
		{
			// Lazy and breadth-first. Nodes come level by level, so direct children come before
			// grandchildren.
			return GetDescendantsAndSelf().Skip(1);
		}
		public IEnumerable<SceneElement> GetDescendantsAndSelf()
		{
			return GetDescendantsAndSelfIterator();
		}

		/// <summary>
		/// Brute force list of all the decendants
		/// </summary>
		/// <returns></returns>
		public IEnumerable<SceneElement> GetDescendantsAndSelfIterator()
		{
			return DescendantsAndSelfIterator(this);
		}
		static IEnumerable<SceneElement> DescendantsAndSelfIterator(SceneElement node)
		{
			// The queue holds nodes still to visit. Each dequeued node is yielded before its
			// children are queued, and the work stops wherever the caller stops enumerating.
			var queue = new Queue<SceneElement>();
			queue.Enqueue(node);
			while (queue.Count > 0)
			{
				node = queue.Dequeue();
				yield return node;
				foreach (SceneElement n in node.GetChildren())
				{
					queue.Enqueue(n);
				}
			}
		}

		/// <summary>
		/// Linked to all sibling list
		/// </summary>
		public ISceneElementChildrenCollection Siblings
		{
			get
			{
                var p = ParentNode;
                // Null for an element without a parent. PreviousNode, NextNode and the sibling
                // lists treat that as having no siblings.
                return p != null ? p.Children : null;
            }
		}
		/// <summary>
		/// Returns the previous sibling or null
		/// </summary>
		public SceneElement PreviousNode
		{
			get
			{
                var siblings = Siblings;
                if (siblings != null)
                {
                    // Index 0 means this is the first child, so there is no previous sibling.
                    int i = siblings.IndexOf(this);
                    if (i > 0)
                        return siblings[i-1];
				}
                return null;
			}
		}
		/// <summary>
		/// Returns the next sibling or null
		/// </summary>
		public SceneElement NextNode
		{
			get
			{
                var siblings = Siblings;
                if (siblings != null)
				{
					int i = siblings.IndexOf(this);
					if (i < siblings.Count - 1)
                        return siblings[i + 1];
				}
				return null;
			}
		}

		public ReadOnlyCollection<SceneElement> PreviousSiblings
		{
			get 
			{
                // Returns a new read-only snapshot on each call, so later changes to the parent's
                // children do not show in it. It is empty when there is no parent.
                var siblings = new List<SceneElement>();
                var source = Siblings;
                if (source != null)
                {
                    int index = source.IndexOf(this);
                    for (int i = 0; i < index; i++)
                        siblings.Add(source[i]);
                }
                return new ReadOnlyCollection<SceneElement>(siblings);
             }
		}
		public ReadOnlyCollection<SceneElement> NextSiblings
		{
			get 
			{
                var siblings = new List<SceneElement>();
                var source = Siblings;
                if (source != null)
                {
                    var index = source.IndexOf(this);
                    for (int i = index + 1; i < source.Count; i++)
                        siblings.Add(source[i]);
                }
                return new ReadOnlyCollection<SceneElement>(siblings);
			}
		}
		
		public SceneElement RootNode
		{
			get
			{
				// Follows ParentNode until it is null. Each step maps the document parent through
				// the view model.
				var result = this;
				while (result.ParentNode != null)
					result = result.ParentNode;
				return result;
			}
		}
		#endregion
		#region Parent/Children/Descendants

		public SceneElement ParentNode
		{
			get
			{ 
				// The parent is derived from the document tree, not stored here. A document parent
				// is mapped back to its element through ViewModel, which must be set.
				if (_documentNode.ParentNode == null )
					return null;
				return ViewModel.GetSceneElement(_documentNode.ParentNode);
			}
		}

		public IEnumerable<SceneElement> Descendants
		{
			get { return GetDescendants(); }
		}
		#endregion

		public SceneViewModel ViewModel
		{
            get { return _viewModel; }
		}

		public DocumentNode DocumentNode
		{
			get { return _documentNode; }
        }


		#endregion

		#region Edit Operations
		public void BeginEdit()
		{
			// Edits do not nest: a second BeginEdit before EndEdit throws.
			if (_inEdit) throw new InvalidOperationException("In Editing");
			_inEdit = true;
		}

		public void EndEdit()
		{
			if (!_inEdit) throw new InvalidOperationException("EndEditing without BeginEditing");
			_inEdit = false; // To allow raising property changed
			// Raises each queued notification once, in the order it was first queued, then clears
			// the queue. Because the flag is already cleared, a handler that changes a property
			// gets its notification raised at once instead of queued.
			foreach (string p in _pendingPropertyUpdates)
			{
				OnPropertyChangedInternal(p);
			}
			_pendingPropertyUpdates.Clear();
		}

		public bool IsEditing
		{
			get { return _inEdit; }
		}

		#endregion
		#region Notify Property Changed

		/// <summary>
		/// CallerMemberName supplies the calling property's name when none is given. During an edit
		/// the name is queued only once, so setting IsVisible three times in one edit gives one
		/// notification at EndEdit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (IsEditing)
			{
				if (!_pendingPropertyUpdates.Contains(propertyName))
				{
					_pendingPropertyUpdates.Add(propertyName);
				}
				// Nothing to do since the update will occur after EndEdit()
				return;
			}

			// No need to validate, our caller knows what it's doing.
			OnPropertyChangedInternal(propertyName);
		}

		/// <summary>
		/// Single point through which notifications reach the base class, both immediate ones and
		/// those flushed by EndEdit. An override sees every notification actually raised.
		/// </summary>
		protected virtual void OnPropertyChangedInternal(string propertyName)
		{
			base.RaisePropertyChanged(propertyName);

		}

		#endregion
	}
}
