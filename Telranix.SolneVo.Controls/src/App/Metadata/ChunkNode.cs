/*
 * Keeps an ordered sequence of T split into chunks of at most 64 items, each chunk held by a node
 * of a left-leaning red-black tree ordered by position. Every node knows its own item count (Size)
 * and the total count in its left subtree (LeftSize), so a position can be found by descending and
 * subtracting, and ResizeBy pushes each count change up to the ancestors. Searches return a
 * Cursor2<T> whose position is relative to the subtree searched, and each level of recursion adds
 * its own preceding count on the way out. Nodes are created or removed through the ChunkRoot<T> at
 * the top of the tree, while the recursive insert and remove helpers here rebalance by position.
 * Changes to Size and LeftSize raise PropertyChanged.
 */
using System.ComponentModel;
using System.Threading;

namespace App.Metadata
{
	internal class ChunkNode<T> : INotifyPropertyChanged
	{
		private ChunkNode<T> _leftChild;

		private ChunkNode<T> _rightChild;

		private ChunkNode<T> _parent;

		private bool _isRed;

		/// <summary>
		/// Number of slots of _items in use, from 0 to 64; slots at and past this index hold
		/// default(T).
		/// </summary>
		private int _size;

		/// <summary>
		/// Sum of Size over every node in the left subtree, so this node's first item sits at
		/// position LeftSize within its own subtree.
		/// </summary>
		private int _leftSize;

		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Fixed capacity of 64; the literal 64 throughout this class is this capacity.
		/// </summary>
		private T[] _items;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Lock-free subscribe: if another thread swapped the delegate between the read and
				// the CompareExchange, the loop retries with the newer value, so no subscription
				// is lost.
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler previous;
				do
				{
					previous = handler;
					PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
					handler = Interlocked.CompareExchange(ref _propertyChanged, updated, previous);
				}
				while (handler != previous);
			}
			remove
			{
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler previous;
				do
				{
					previous = handler;
					PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
					handler = Interlocked.CompareExchange(ref _propertyChanged, updated, previous);
				}
				while (handler != previous);
			}
		}

		public ChunkNode()
		{
			_items = new T[64];
		}

		/// <summary>
		/// Leaves _items null; FindByKey checks for that.
		/// </summary>
		protected ChunkNode(bool isRoot)
		{
		}

		public ChunkNode<T> GetLeftChild()
		{
			return _leftChild;
		}

		public void SetLeftChild(ChunkNode<T> value)
		{
			_leftChild = value;
		}

		public ChunkNode<T> GetRightChild()
		{
			return _rightChild;
		}

		public void SetRightChild(ChunkNode<T> value)
		{
			_rightChild = value;
		}

		public ChunkNode<T> GetParent()
		{
			return _parent;
		}

		public void SetParent(ChunkNode<T> value)
		{
			_parent = value;
		}

		public bool GetIsRed()
		{
			return _isRed;
		}

		public void SetIsRed(bool value)
		{
			_isRed = value;
		}

		public virtual bool GetHasData()
		{
			return true;
		}

		public int Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
				// Fires on every assignment, including each ResizeBy along the way.
				OnPropertyChanged("Size");
			}
		}

		public int LeftSize
		{
			get
			{
				return _leftSize;
			}
			set
			{
				_leftSize = value;
				OnPropertyChanged("LeftSize");
			}
		}

		public T GetItem(int index)
		{
			return _items[index];
		}

		public virtual T SetItem(int index, T item)
		{
			_items[index] = item;
			return item;
		}

		/// <summary>
		/// Array.IndexOf scans all 64 slots, not just the first Size, so a default(T) argument can
		/// match an unused slot.
		/// </summary>
		public int IndexOfItem(T item)
		{
			return System.Array.IndexOf(_items, item);
		}

		/// <summary>
		/// In-order next node: the leftmost node of the right subtree, or else the first ancestor
		/// reached by climbing up out of a left child.
		/// </summary>
		internal ChunkNode<T> GetSuccessor()
		{
			ChunkNode<T> node;
			if (GetRightChild() == null)
			{
				node = this;
				ChunkNode<T> parent;
				for (parent = node.GetParent(); parent.GetRightChild() == node; parent = node.GetParent())
				{
					node = parent;
				}
				return parent;
			}
			node = GetRightChild();
			for (ChunkNode<T> child = node.GetLeftChild(); child != null; child = node.GetLeftChild())
			{
				node = child;
			}
			return node;
		}

		/// <summary>
		/// Mirror of GetSuccessor; returns null when climbing reaches the top without coming up out
		/// of a right child.
		/// </summary>
		internal ChunkNode<T> GetPredecessor()
		{
			ChunkNode<T> node;
			if (GetLeftChild() == null)
			{
				node = this;
				ChunkNode<T> parent;
				for (parent = node.GetParent(); parent != null && parent.GetLeftChild() == node; parent = node.GetParent())
				{
					node = parent;
				}
				return parent;
			}
			node = GetLeftChild();
			for (ChunkNode<T> child = node.GetRightChild(); child != null; child = node.GetRightChild())
			{
				node = child;
			}
			return node;
		}

		/// <summary>
		/// With strict, an index equal to LeftSize stays in this node; without it, that boundary
		/// index goes to the end of the left subtree instead. Example: LeftSize 10, Size 5, index
		/// 12 gives Offset 2, position 12, Found true.
		/// </summary>
		protected Cursor2<T> FindByIndex(int index, bool strict = true)
		{
			int num = (strict ? 1 : 0);
			if (index + num <= LeftSize)
			{
				Cursor2<T> result;
				if (GetLeftChild() == null)
				{
					Cursor2<T> cursor = default(Cursor2<T>);
					cursor.SetBlock(this);
					cursor.Offset = 0;
					cursor.SetPosition(0);
					cursor.Found = false;
					result = cursor;
				}
				else
				{
					result = GetLeftChild().FindByIndex(index, strict);
				}
				return result;
			}
			Cursor2<T> result2;
			if (index < LeftSize + Size)
			{
				Cursor2<T> cursor = default(Cursor2<T>);
				cursor.SetBlock(this);
				cursor.Offset = index - LeftSize;
				cursor.SetPosition(index);
				cursor.Found = true;
				result2 = cursor;
			}
			else
			{
				if (GetRightChild() == null)
				{
					Cursor2<T> cursor = default(Cursor2<T>);
					cursor.SetBlock(this);
					cursor.Offset = Size;
					cursor.SetPosition(LeftSize + Size);
					cursor.Found = false;
					return cursor;
				}
				// The child's position is relative to the child's subtree, so the items of the
				// left subtree and of this node are added back.
				Cursor2<T> cursor2 = GetRightChild().FindByIndex(index - LeftSize - Size, strict);
				cursor2.SetPosition(cursor2.GetPosition() + (LeftSize + Size));
				result2 = cursor2;
			}
			return result2;
		}

		/// <summary>
		/// Assumes the items are sorted across the whole in-order sequence, so comparing against
		/// this node's first and last items decides whether to go left, search here or go right.
		/// </summary>
		protected Cursor2<T> FindByKey(T key, System.Comparison<T> comparison)
		{
			int firstComparison = ((_items != null) ? comparison(key, GetItem(0)) : (-1));
			if (firstComparison <= 0)
			{
				Cursor2<T> result;
				if (GetLeftChild() == null)
				{
					Cursor2<T> cursor = default(Cursor2<T>);
					cursor.SetBlock(this);
					cursor.Offset = 0;
					cursor.SetPosition(0);
					cursor.Found = firstComparison == 0;
					result = cursor;
				}
				else
				{
					result = GetLeftChild().FindByKey(key, comparison);
					// Nothing equal sits in the left subtree, but this node's first item matches,
					// so that item is the answer.
					if (firstComparison == 0 && !result.Found)
					{
						Cursor2<T> cursor = default(Cursor2<T>);
						cursor.SetBlock(this);
						cursor.Offset = 0;
						cursor.SetPosition(LeftSize);
						cursor.Found = true;
						result = cursor;
					}
				}
				return result;
			}
			// Item 0 was already known to be smaller, so only offsets 1 to Size-1 are left to
			// search, with the result at Size-1 passed in.
			int lastComparison = comparison(key, GetItem(Size - 1));
			if (lastComparison <= 0)
			{
				bool found;
				int offset = BinarySearch(key, 1, Size - 1, comparison, lastComparison, out found);
				Cursor2<T> cursor = default(Cursor2<T>);
				cursor.SetBlock(this);
				cursor.Offset = offset;
				cursor.SetPosition(LeftSize + offset);
				cursor.Found = found;
				return cursor;
			}
			// Past the last item of the tree: the cursor points one past this node's end, and
			// Found keeps its default value.
			if (GetRightChild() == null)
			{
				Cursor2<T> cursor = default(Cursor2<T>);
				cursor.SetBlock(this);
				cursor.Offset = Size;
				cursor.SetPosition(LeftSize + Size);
				return cursor;
			}
			Cursor2<T> rightResult = GetRightChild().FindByKey(key, comparison);
			rightResult.SetPosition(rightResult.GetPosition() + (LeftSize + Size));
			return rightResult;
		}

		/// <summary>
		/// Like FindByKey, but it only considers positions low to high-1 of this subtree, removing
		/// children and items outside that window before comparing.
		/// </summary>
		protected Cursor2<T> FindRange(T key, int low, int high, System.Comparison<T> comparison)
		{
			ChunkNode<T> leftChild = GetLeftChild();
			ChunkNode<T> rightChild = GetRightChild();
			int start = 0;
			int end = Size;
			int startComparison;
			// The whole window lies in the left subtree, so the key is treated as smaller than
			// this node.
			if (high <= LeftSize)
			{
				startComparison = -1;
			}
			else
			{
				// The window starts inside or past this node, so the left subtree is excluded and
				// comparison begins at the window's first item.
				if (low >= LeftSize)
				{
					leftChild = null;
					start = low - LeftSize;
				}
				// A window that starts at or past Size compares as greater, which sends the search
				// right.
				startComparison = ((start < Size) ? comparison(key, GetItem(start)) : 1);
			}
			Cursor2<T> result;
			if (startComparison <= 0)
			{
				if (leftChild == null)
				{
					Cursor2<T> cursor = default(Cursor2<T>);
					cursor.SetBlock(this);
					cursor.Offset = start;
					cursor.SetPosition(LeftSize + start);
					cursor.Found = startComparison == 0;
					result = cursor;
				}
				else
				{
					result = leftChild.FindRange(key, low, high, comparison);
					if (startComparison == 0 && !result.Found)
					{
						Cursor2<T> cursor = default(Cursor2<T>);
						cursor.SetBlock(this);
						cursor.Offset = 0;
						cursor.SetPosition(LeftSize);
						cursor.Found = true;
						result = cursor;
					}
				}
				return result;
			}
			int endComparison;
			// The window lies entirely to the right of this node.
			if (LeftSize + Size <= low)
			{
				endComparison = 1;
			}
			else
			{
				// The window ends inside this node, so the right subtree is excluded and end marks
				// the last item in the window.
				if (LeftSize + Size >= high)
				{
					rightChild = null;
					end = high - LeftSize;
				}
				endComparison = comparison(key, GetItem(end - 1));
			}
			if (endComparison > 0)
			{
				if (rightChild == null)
				{
					Cursor2<T> cursor = default(Cursor2<T>);
					cursor.SetBlock(this);
					cursor.Offset = end;
					cursor.SetPosition(LeftSize + end);
					cursor.Found = false;
					result = cursor;
				}
				else
				{
					int delta = LeftSize + Size;
					// Both window bounds shift by the count before the right subtree so they stay
					// relative to it.
					result = rightChild.FindRange(key, low - delta, high - delta, comparison);
					result.SetPosition(result.GetPosition() + delta);
				}
				return result;
			}
			bool found;
			// Items start and end-1 have already been compared, so only the interior remains; endComparison
			// is the known result at the high end.
			int offset = BinarySearch(key, start + 1, end - 1, comparison, endComparison, out found);
			Cursor2<T> cursor2 = default(Cursor2<T>);
			cursor2.SetBlock(this);
			cursor2.Offset = offset;
			cursor2.SetPosition(LeftSize + offset);
			cursor2.Found = found;
			return cursor2;
		}

		/// <summary>
		/// Returns the first offset in low..high whose item is not smaller than key; the caller
		/// must pass the known comparison of key with the item at high. Example: low 1, high 20,
		/// compare at 10 is negative so high becomes 10, then 5, then scan 1..4.
		/// </summary>
		private int BinarySearch(T key, int low, int high, System.Comparison<T> comparison, int highResult, out bool found)
		{
			while (high - low > 3)
			{
				int mid = (high + low) / 2;
				int midComparison = comparison(key, GetItem(mid));
				if (midComparison > 0)
				{
					low = mid + 1;
					continue;
				}
				highResult = midComparison;
				high = mid;
			}
			int lowComparison = 0;
			while (low < high && (lowComparison = comparison(key, GetItem(low))) > 0)
			{
				low++;
			}
			// The scan never compares the item at high, so the result passed in or recorded at the
			// last narrowing decides Found.
			if (low == high)
			{
				lowComparison = highResult;
			}
			found = lowComparison == 0;
			return low;
		}

		/// <summary>
		/// Finds where the finger's item belongs in sorted order at or before its current place,
		/// first by scanning back inside its node, then by climbing to ancestors that precede it,
		/// then by searching the left subtree.
		/// </summary>
		protected Cursor2<T> SearchForward(Cursor2<T> finger, System.Comparison<T> comparison)
		{
			ChunkNode<T> node = finger.GetBlock();
			int blockStart = finger.GetPosition() - finger.Offset;
			T item = node.GetItem(finger.Offset);
			int i;
			for (i = finger.Offset - 1; i >= 0; i--)
			{
				if (comparison(item, node.GetItem(i)) >= 0)
				{
					Cursor2<T> result = default(Cursor2<T>);
					result.SetBlock(node);
					result.Offset = i + 1;
					result.SetPosition(blockStart + i + 1);
					return result;
				}
			}
			ChunkNode<T> current = node;
			ChunkNode<T> parent = current.GetParent();
			while (parent != null)
			{
				// Ancestors reached from a left child follow this node in order, so they are
				// skipped.
				while (parent != null && current == parent.GetLeftChild())
				{
					current = parent;
					parent = current.GetParent();
				}
				// Stops climbing once the preceding ancestor's last item is not greater than the
				// item, because the place then lies at the start of node or inside its left
				// subtree.
				if (parent == null || comparison(item, parent.GetItem(parent.Size - 1)) >= 0)
				{
					break;
				}
				// Subtracts node's left-subtree count and the ancestor's item count from
				// blockStart.
				blockStart = blockStart - node.LeftSize - parent.Size;
				if (comparison(item, parent.GetItem(0)) >= 0)
				{
					bool found;
					// The item is below the ancestor's last item, so -1 is the known comparison at
					// the high end.
					int offset = parent.BinarySearch(item, 1, parent.Size - 1, comparison, -1, out found);
					Cursor2<T> result2 = default(Cursor2<T>);
					result2.SetBlock(parent);
					result2.Offset = offset;
					result2.SetPosition(blockStart + offset);
					return result2;
				}
				node = current = parent;
				parent = current.GetParent();
			}
			if (node.GetLeftChild() != null)
			{
				Cursor2<T> cursor = node.GetLeftChild().FindByKey(item, comparison);
				// A result one past the end of a block is moved to offset 0 of the next block,
				// keeping the position.
				if (cursor.Offset == cursor.GetBlock().Size)
				{
					Cursor2<T> result3 = default(Cursor2<T>);
					result3.SetBlock(cursor.GetBlock().GetSuccessor());
					result3.Offset = 0;
					result3.SetPosition(cursor.GetPosition());
					cursor = result3;
				}
				return cursor;
			}
			Cursor2<T> result4 = default(Cursor2<T>);
			result4.SetBlock(node);
			result4.Offset = 0;
			result4.SetPosition(blockStart);
			return result4;
		}

		/// <summary>
		/// Array.Copy handles overlapping ranges in the same array, which the in-place shifts below
		/// depend on.
		/// </summary>
		protected virtual void Copy(ChunkNode<T> sourceNode, int sourceOffset, ChunkNode<T> destNode, int destOffset, int count)
		{
			System.Array.Copy(sourceNode._items, sourceOffset, destNode._items, destOffset, count);
		}

		/// <summary>
		/// Moves the item at oldFinger to newFinger's place; the same-node case shifts items right,
		/// so the new offset must be no greater than the old one.
		/// </summary>
		protected void MoveItem(ref Cursor2<T> oldFinger, Cursor2<T> newFinger)
		{
			ChunkNode<T> oldNode = oldFinger.GetBlock();
			ChunkNode<T> newNode = newFinger.GetBlock();
			int oldOffset = oldFinger.Offset;
			int offset = newFinger.Offset;
			T item = oldNode.GetItem(oldFinger.Offset);
			if (oldNode == newNode)
			{
				// Example: old offset 5, new offset 2 shifts slots 2 to 4 into 3 to 5, overwriting
				// the old slot, then writes the item at 2.
				int shift = oldOffset - offset;
				if (shift != 0)
				{
					Copy(oldNode, offset, oldNode, offset + 1, shift);
					oldNode.SetItem(offset, item);
				}
			}
			else if (newNode.Size < 64)
			{
				newNode.InsertItem(offset, item);
				oldNode.RemoveAt(ref oldFinger);
			}
			else
			{
				// The target node is full, so one item has to move into the following node.
				ChunkNode<T> nextNode = newNode.GetSuccessor();
				if (nextNode == oldNode)
				{
					// When the next node is the source node, the target's last item rotates into
					// the source's slot 0 as the source's items shift over the vacated slot, so
					// neither Size changes.
					T lastItem = newNode.GetItem(63);
					Copy(newNode, offset, newNode, offset + 1, 64 - offset - 1);
					newNode.SetItem(offset, item);
					Copy(oldNode, 0, oldNode, 1, oldOffset);
					oldNode.SetItem(0, lastItem);
				}
				else
				{
					if (nextNode.Size < 64)
					{
						newNode.InsertItem(offset, item, nextNode);
					}
					else
					{
						// The following node is also full, so a fresh node is inserted right after
						// the target and the full node is passed on for a three-way split.
						ChunkNode<T> fullNode = nextNode;
						nextNode = NodeAfter(newNode);
						newNode.InsertItem(offset, item, nextNode, fullNode);
					}
					oldNode.RemoveAt(ref oldFinger);
				}
			}
		}

		/// <summary>
		/// Shifts the items after the finger down by one and shrinks the node; an emptied node is
		/// removed from the tree through the root, at its start position.
		/// </summary>
		protected void RemoveAt(ref Cursor2<T> finger)
		{
			ChunkNode<T> node = finger.GetBlock();
			int offset = finger.Offset;
			Copy(node, offset + 1, node, offset, node.Size - offset - 1);
			node.ResizeBy(-1);
			node.SetItem(node.Size, default(T));
			if (node.Size == 0)
			{
				finger.SetBlock(node.GetSuccessor());
				finger.Offset = 0;
				FindRootWithOffset(node, out var nodeStart).RemoveNodeAt(nodeStart);
			}
			// The offset ends one below the value it had just before this line.
			finger.Offset--;
		}

		/// <summary>
		/// Creates an empty node at the position right after node's last item and returns it.
		/// </summary>
		protected ChunkNode<T> NodeAfter(ChunkNode<T> node)
		{
			ChunkRoot<T> root = FindRootWithOffset(node, out var nodeStart);
			return root.InsertNodeAt(nodeStart + node.Size);
		}

		/// <summary>
		/// The top node must be a ChunkRoot&lt;T&gt;; otherwise the cast throws
		/// InvalidCastException.
		/// </summary>
		protected ChunkRoot<T> FindRoot(ChunkNode<T> node)
		{
			for (ChunkNode<T> parent = node.GetParent(); parent != null; parent = node.GetParent())
			{
				node = parent;
			}
			return (ChunkRoot<T>)node;
		}

		/// <summary>
		/// Position of node's first item in the whole tree: its own LeftSize plus LeftSize+Size of
		/// each ancestor whose right subtree holds it. Example: LeftSize 3, parent entered from the
		/// right with LeftSize 10 and Size 5 gives 18.
		/// </summary>
		protected ChunkRoot<T> FindRootWithOffset(ChunkNode<T> node, out int offset)
		{
			offset = node.LeftSize;
			for (ChunkNode<T> parent = node.GetParent(); parent != null; parent = node.GetParent())
			{
				if (node == parent.GetRightChild())
				{
					offset += parent.LeftSize + parent.Size;
				}
				node = parent;
			}
			return (ChunkRoot<T>)node;
		}

		/// <summary>
		/// Inserts at offset; when this node is full, items spill into successor, which must then
		/// be non-null, with nextSuccessor used only when successor is empty.
		/// </summary>
		internal void InsertItem(int offset, T item, ChunkNode<T> successor = null, ChunkNode<T> nextSuccessor = null)
		{
			if (Size < 64)
			{
				Copy(this, offset, this, offset + 1, Size - offset);
				SetItem(offset, item);
				ResizeBy(1);
				return;
			}
			// An empty successor without nextSuccessor takes just the one item pushed out of this
			// node, and this node stays at 64.
			if (successor.Size == 0)
			{
				if (nextSuccessor == null)
				{
					if (offset < 64)
					{
						successor.InsertItem(0, GetItem(64 - 1));
						Copy(this, offset, this, offset + 1, 64 - offset - 1);
						SetItem(offset, item);
					}
					else
					{
						successor.InsertItem(0, item);
					}
					return;
				}
				// Three-way split with third = 21: successor takes this node's last 21 and
				// nextSuccessor's first 21 items, leaving sizes such as 44, 42 and 43 for 129
				// items.
				int third = 64 / 3;
				Copy(successor, 0, successor, third, successor.Size);
				Copy(this, 64 - third, successor, 0, third);
				Copy(nextSuccessor, 0, successor, third + successor.Size, third);
				Copy(nextSuccessor, third, nextSuccessor, 0, 64 - third);
				if (offset <= 64 - third)
				{
					Copy(this, offset, this, offset + 1, 64 - third - offset);
					SetItem(offset, item);
					ResizeBy(1 - third);
					successor.ResizeBy(third + third);
				}
				else
				{
					Copy(successor, offset - (64 - third), successor, offset - (64 - third) + 1, successor.Size + third + third - (offset - (64 - third)));
					successor.SetItem(offset - (64 - third), item);
					ResizeBy(-third);
					successor.ResizeBy(third + third + 1);
				}
				nextSuccessor.ResizeBy(-third);
				return;
			}
			// Splits items evenly with successor. Example: successor Size 10 gives splitIndex 37,
			// this node keeps 37 and successor ends with 38, for 75 items.
			int splitIndex = (Size + successor.Size + 1) / 2;
			if (offset < splitIndex)
			{
				Copy(successor, 0, successor, 64 - splitIndex + 1, successor.Size);
				Copy(this, splitIndex - 1, successor, 0, 64 - splitIndex + 1);
				Copy(this, offset, this, offset + 1, splitIndex - 1 - offset);
				SetItem(offset, item);
			}
			else
			{
				Copy(successor, 0, successor, 64 - splitIndex, successor.Size);
				Copy(this, splitIndex, successor, 0, 64 - splitIndex);
				Copy(successor, offset - splitIndex, successor, offset - splitIndex + 1, successor.Size + 64 - offset);
				successor.SetItem(offset - splitIndex, item);
			}
			ResizeBy(splitIndex - 64);
			successor.ResizeBy(64 - splitIndex + 1);
		}

		/// <summary>
		/// Descends by position to an empty link, hangs a new red node from root.NewNode there,
		/// then applies Fixup on the way back up; counts stay correct only while the new node holds
		/// no items.
		/// </summary>
		protected ChunkNode<T> InsertRecursive(ChunkRoot<T> root, ChunkNode<T> parent, ChunkNode<T> node, int offset, out ChunkNode<T> newNode)
		{
			if (node == null)
			{
				newNode = root.NewNode();
				newNode.SetParent(parent);
				newNode.SetIsRed(true);
				return newNode;
			}
			// Going left at offset equal to LeftSize puts the new node before this node's items,
			// between the preceding items and this node.
			if (offset <= node.LeftSize)
			{
				node.SetLeftChild(InsertRecursive(root, node, node.GetLeftChild(), offset, out newNode));
			}
			else
			{
				node.SetRightChild(InsertRecursive(root, node, node.GetRightChild(), offset - node.LeftSize - node.Size, out newNode));
			}
			return Fixup(node);
		}

		/// <summary>
		/// Changes Size by delta and adds delta to LeftSize of each ancestor that holds this node
		/// in its left subtree.
		/// </summary>
		protected void ResizeBy(int delta)
		{
			if (delta == 0)
			{
				return;
			}
			// Clears slots only when shrinking; for a positive delta the loop does not run.
			for (int i = Size + delta; i < Size; i++)
			{
				_items[i] = default(T);
			}
			Size += delta;
			ChunkNode<T> node = this;
			for (ChunkNode<T> parent = node.GetParent(); parent != null; parent = node.GetParent())
			{
				if (parent.GetLeftChild() == node)
				{
					parent.LeftSize += delta;
				}
				node = parent;
			}
		}

		/// <summary>
		/// Puts newNode into node's place in the tree, taking its links, LeftSize and color and
		/// re-pointing the children; the caller stores the return value in the parent's link.
		/// </summary>
		private ChunkNode<T> Substitute(ChunkNode<T> node, ChunkNode<T> newNode, ChunkNode<T> parent)
		{
			newNode.SetLeftChild(node.GetLeftChild());
			newNode.SetRightChild(node.GetRightChild());
			newNode.LeftSize = node.LeftSize;
			newNode.SetParent(node.GetParent());
			newNode.SetIsRed(node.GetIsRed());
			if (newNode.GetLeftChild() != null)
			{
				newNode.GetLeftChild().SetParent(newNode);
			}
			if (newNode.GetRightChild() != null)
			{
				newNode.GetRightChild().SetParent(newNode);
			}
			return newNode;
		}

		/// <summary>
		/// Removes by position the node whose first item is at offset; a node with items that
		/// starts at offset sends the search left, so only an empty node at offset is a target
		/// here.
		/// </summary>
		protected ChunkNode<T> RemoveRecursive(ChunkNode<T> parent, ChunkNode<T> node, int offset)
		{
			ChunkNode<T> leftmost;
			if (offset < node.LeftSize || (offset == node.LeftSize && node.Size > 0))
			{
				if (!IsNodeRed(node.GetLeftChild()) && !IsNodeRed(node.GetLeftChild().GetLeftChild()))
				{
					node = MoveRedLeft(node);
				}
				node.SetLeftChild(RemoveRecursive(node, node.GetLeftChild(), offset));
			}
			else
			{
				// Reaching here with offset equal to LeftSize means Size is 0, so this node is the
				// one to remove.
				bool isTarget = offset == node.LeftSize;
				if (IsNodeRed(node.GetLeftChild()))
				{
					node = node.RotateRight();
					isTarget = false;
				}
				// A target without a right child is a leaf in a left-leaning tree, so it is
				// dropped by returning null.
				if (isTarget && node.GetRightChild() == null)
				{
					return null;
				}
				if (!IsNodeRed(node.GetRightChild()) && !IsNodeRed(node.GetRightChild().GetLeftChild()))
				{
					ChunkNode<T> previous = node;
					node = MoveRedRight(node);
					// If MoveRedRight rotated, a different node is now on top and the target has
					// moved down the right side.
					isTarget = isTarget && previous == node;
				}
				if (isTarget)
				{
					// The target is replaced by the first node of its right subtree, which keeps
					// the in-order sequence.
					node.SetRightChild(RemoveLeftmost(node.GetRightChild(), out leftmost));
					node = Substitute(node, leftmost, parent);
				}
				else
				{
					node.SetRightChild(RemoveRecursive(node, node.GetRightChild(), offset - node.LeftSize - node.Size));
				}
			}
			return Fixup(node);
		}

		/// <summary>
		/// Unlinks the leftmost node of the subtree and returns it through leftmost.
		/// </summary>
		private ChunkNode<T> RemoveLeftmost(ChunkNode<T> node, out ChunkNode<T> leftmost)
		{
			if (node.GetLeftChild() == null)
			{
				leftmost = node;
				return null;
			}
			if (!IsNodeRed(node.GetLeftChild()) && !IsNodeRed(node.GetLeftChild().GetLeftChild()))
			{
				node = MoveRedLeft(node);
			}
			node.SetLeftChild(RemoveLeftmost(node.GetLeftChild(), out leftmost));
			// The moved node's items are no longer in this node's left subtree.
			node.LeftSize -= leftmost.Size;
			return Fixup(node);
		}

		private bool IsNodeRed(ChunkNode<T> node)
		{
			return node != null && node.GetIsRed();
		}

		/// <summary>
		/// The right child rises and takes this node's color; it gains this node and its left
		/// subtree on its left, hence the added LeftSize+Size. The caller must store the returned
		/// node in the parent's link.
		/// </summary>
		private ChunkNode<T> RotateLeft()
		{
			ChunkNode<T> node = GetRightChild();
			node.LeftSize += LeftSize + Size;
			node.SetIsRed(GetIsRed());
			node.SetParent(GetParent());
			SetRightChild(node.GetLeftChild());
			if (GetRightChild() != null)
			{
				GetRightChild().SetParent(this);
			}
			node.SetLeftChild(this);
			SetIsRed(true);
			SetParent(node);
			return node;
		}

		private ChunkNode<T> RotateRight()
		{
			ChunkNode<T> node = GetLeftChild();
			// Only the old left child's right subtree stays on this node's left.
			LeftSize -= node.LeftSize + node.Size;
			node.SetIsRed(GetIsRed());
			node.SetParent(GetParent());
			SetLeftChild(node.GetRightChild());
			if (GetLeftChild() != null)
			{
				GetLeftChild().SetParent(this);
			}
			node.SetRightChild(this);
			SetIsRed(true);
			SetParent(node);
			return node;
		}

		/// <summary>
		/// Every child must be non-null when this is called.
		/// </summary>
		private void ColorFlip()
		{
			SetIsRed(!GetIsRed());
			GetLeftChild().SetIsRed(!GetLeftChild().GetIsRed());
			GetRightChild().SetIsRed(!GetRightChild().GetIsRed());
		}

		/// <summary>
		/// Restores the left-leaning shape on the way back up: a lone red right link is rotated
		/// left, two red links in a row on the left are rotated right, and two red children are
		/// flipped.
		/// </summary>
		private ChunkNode<T> Fixup(ChunkNode<T> node)
		{
			if (!IsNodeRed(node.GetLeftChild()) && IsNodeRed(node.GetRightChild()))
			{
				node = node.RotateLeft();
			}
			if (IsNodeRed(node.GetLeftChild()) && IsNodeRed(node.GetLeftChild().GetLeftChild()))
			{
				node = node.RotateRight();
			}
			if (IsNodeRed(node.GetLeftChild()) && IsNodeRed(node.GetRightChild()))
			{
				node.ColorFlip();
			}
			return node;
		}

		/// <summary>
		/// Used before going right so the path down holds a red link.
		/// </summary>
		private ChunkNode<T> MoveRedRight(ChunkNode<T> node)
		{
			node.ColorFlip();
			if (IsNodeRed(node.GetLeftChild().GetLeftChild()))
			{
				node = node.RotateRight();
				node.ColorFlip();
			}
			return node;
		}

		/// <summary>
		/// Mirror of MoveRedRight for the path down the left side.
		/// </summary>
		private ChunkNode<T> MoveRedLeft(ChunkNode<T> node)
		{
			node.ColorFlip();
			if (IsNodeRed(node.GetRightChild().GetLeftChild()))
			{
				node.SetRightChild(node.GetRightChild().RotateRight());
				node = node.RotateLeft();
				node.ColorFlip();
			}
			return node;
		}

		/// <summary>
		/// Sends this node as sender and the property name to each subscriber.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
