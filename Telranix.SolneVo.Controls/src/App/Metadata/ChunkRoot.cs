namespace App.Metadata
{
	/// <summary>
	/// Root of a ChunkNode tree: holds no items itself; its left child is the top of the tree.
	/// </summary>
	internal class ChunkRoot<T> : ChunkNode<T>
	{
		public ChunkRoot()
			: base(isRoot: true)
		{
		}

		public override bool GetHasData()
		{
			return false;
		}

		internal virtual ChunkNode<T> NewNode()
		{
			return new ChunkNode<T>();
		}

		/// <summary>
		/// Inserts an empty block at the given item offset and returns it.
		/// </summary>
		internal ChunkNode<T> InsertNodeAt(int offset)
		{
			SetLeftChild(InsertRecursive(this, this, GetLeftChild(), offset, out var newNode));
			GetLeftChild().SetIsRed(false);
			return newNode;
		}

		/// <summary>
		/// Unlinks the (empty) block that starts at the given item offset.
		/// </summary>
		internal void RemoveNodeAt(int offset)
		{
			SetLeftChild(RemoveRecursive(this, GetLeftChild(), offset));
			GetLeftChild()?.SetIsRed(false);
		}
	}
}
