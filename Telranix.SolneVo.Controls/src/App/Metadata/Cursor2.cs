/*
 * A value-type cursor over a chain of ChunkNode<T> chunks, holding the current chunk, an offset
 * inside it and a running position count. Increment and decrement move one item and cross into the
 * successor or predecessor chunk at a chunk's edge. The + and - operators repeat those single
 * steps while the cursor stays valid. Cursor differences and comparisons use only the position
 * count.
 */
using System.Runtime.CompilerServices;

namespace App.Metadata
{
	internal struct Cursor2<T>
	{
		private ChunkNode<T> block;

		private int offset;

		private int position;

		private bool found;

		[SpecialName]
		public readonly ChunkNode<T> GetBlock()
		{
			return block;
		}

		[SpecialName]
		public void SetBlock(ChunkNode<T> value)
		{
			block = value;
		}

		public int Offset
		{
			readonly get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}

		[SpecialName]
		public readonly int GetPosition()
		{
			return position;
		}

		[SpecialName]
		public void SetPosition(int value)
		{
			position = value;
		}

		public bool Found
		{
			readonly get
			{
				return found;
			}
			set
			{
				found = value;
			}
		}

		[SpecialName]
		public T Current()
		{
			// Does no validity check, so the caller must ensure the chunk is non-null and the
			// offset is in range.
			return GetBlock().GetItem(Offset);
		}

		public void SetCurrent(T value)
		{
			GetBlock().SetItem(Offset, value);
		}

		[SpecialName]
		public bool IsValid()
		{
			if (GetBlock() != null)
			{
				return GetBlock().GetHasData();
			}
			return false;
		}

		public static Cursor2<T> operator +(Cursor2<T> finger, int a)
		{
			if (a >= 0)
			{
				// Stepping stops once IsValid turns false, so the rest of the count is dropped and
				// the position reflects only the steps actually taken.
				while (a > 0 && finger.IsValid())
				{
					finger++;
					a--;
				}
			}
			else
			{
				while (a < 0 && finger.IsValid())
				{
					finger--;
					a++;
				}
			}
			return finger;
		}

		public static Cursor2<T> operator -(Cursor2<T> finger, int a)
		{
			return finger + -a;
		}

		public static int operator -(Cursor2<T> f1, Cursor2<T> f2)
		{
			// Only positions are compared, e.g. 7 - 3 gives 4; chunk and offset are ignored.
			return f1.GetPosition() - f2.GetPosition();
		}

		public static Cursor2<T> operator ++(Cursor2<T> finger)
		{
			finger.Offset++;
			finger.SetPosition(finger.GetPosition() + 1);
			// Reaching Size means the offset ran past this chunk; it continues at offset 0 of the
			// node GetSuccessor() returns.
			if (finger.Offset == finger.GetBlock().Size)
			{
				finger.SetBlock(finger.GetBlock().GetSuccessor());
				finger.Offset = 0;
			}
			return finger;
		}

		public static Cursor2<T> operator --(Cursor2<T> finger)
		{
			finger.Offset--;
			finger.SetPosition(finger.GetPosition() - 1);
			if (finger.Offset < 0)
			{
				finger.SetBlock(finger.GetBlock().GetPredecessor());
				// With no predecessor the offset stays at -1 and the chunk is null, so IsValid
				// then returns false.
				if (finger.GetBlock() != null)
				{
					finger.Offset = finger.GetBlock().Size - 1;
				}
			}
			return finger;
		}

		public static bool operator <(Cursor2<T> f1, Cursor2<T> f2)
		{
			return f1.GetPosition() < f2.GetPosition();
		}

		public static bool operator >(Cursor2<T> f1, Cursor2<T> f2)
		{
			return f1.GetPosition() > f2.GetPosition();
		}
	}
}
