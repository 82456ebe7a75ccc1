/*
 * Keeps up to height rows of stride bytes in one unmanaged block and maps image row numbers to
 * slots in it, evicting the least recently used slot when every slot is taken. AllocBuffer claims
 * a slot for a new row, and TryGetLineBuffer returns a cached row and marks it most recent.
 * Dispose frees the block, so pointers returned earlier must not be used after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging
{
    public class BufferCache : IDisposable
    {
        private Dictionary<int, int> heightMap = new Dictionary<int, int>();
        private Stack<int> freeSlot = new Stack<int>();
        /// <summary>
        /// Slot indices ordered by use, newest first; the last entry is the one evicted.
        /// </summary>
        private LinkedList<int> priority = new LinkedList<int>();

        public BufferCache(int stride, int height)
        {
            Stride = stride;
            Buffer = Marshal.AllocHGlobal(stride * height);
            for (int i = 0; i < height; i++)
                freeSlot.Push(i);
        }

        public void Dispose()
        {
            Marshal.FreeHGlobal(Buffer);
        }

        public IntPtr Buffer { get; set; }

        public int Stride { get; set; }

        public bool TryGetLineBuffer(int y, out IntPtr buffer)
        {
            if (heightMap.TryGetValue(y, out var offset))
            {
                buffer = IntPtr.Add(Buffer, offset * Stride);
                priority.Remove(offset);
                priority.AddFirst(offset);
                return true;
            }
            else
            {
                buffer = IntPtr.Zero;
                return false;
            }
        }

        public IntPtr AllocBuffer(int y)
        {
            if (heightMap.ContainsKey(y))
            {
                // Each row may hold one slot at a time, so a second allocation of the same row
                // throws.
                throw new InvalidOperationException("y already allocated");
            }

            int offset = -1;


            if (freeSlot.Count == 0)
            {
                // With stride 100 and height 2, rows 5 and 6 take slots 1 and 0; allocating row 7
                // then evicts row 5 and reuses slot 1, so row 5's earlier pointer now holds row
                // 7's data.
                int last = priority.Last();

                heightMap.Remove(heightMap.First(p => p.Value == last).Key);
                priority.RemoveLast();
                freeSlot.Push(last);
            }

            offset = freeSlot.Pop();
            heightMap.Add(y, offset);
            priority.AddFirst(offset);
            TryGetLineBuffer(y, out var buffer);

            return buffer;
        }
    }
}
