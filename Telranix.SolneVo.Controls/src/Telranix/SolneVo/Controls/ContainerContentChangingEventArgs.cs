/*
 * Carries the details of one container change to handlers: the data item, the SelectorItem that
 * shows it and its index. Handled is the only value a handler can change. InRecycleQueue is set
 * once, when the container's ToString text contains "{DisconnectedItem}", and Phase always stays
 * 0.
 */
using System;

namespace Telranix.SolneVo.Controls
{
    public sealed class ContainerContentChangingEventArgs : EventArgs
    {
        private bool m_handled = false;
        private readonly bool m_inRecycleQueue = false;
        private readonly object m_item;
        private readonly SelectorItem m_itemContainer;
        private readonly int m_itemIndex = -1;
        private readonly uint m_phase = 0;

        public ContainerContentChangingEventArgs(object item, SelectorItem itemContainer, int itemIndex = -1)
        {
            m_item = item;
            m_itemContainer = itemContainer;
            m_itemIndex = itemIndex;
            // itemContainer must not be null, or the ToString call throws before the object
            // exists.
            m_inRecycleQueue = itemContainer.ToString().Contains("{DisconnectedItem}");
        }

        public bool Handled { get => m_handled; set => m_handled = value; }
        public bool InRecycleQueue => m_inRecycleQueue;
        public object Item => m_item;
        public SelectorItem ItemContainer => m_itemContainer;
        public int ItemIndex => m_itemIndex;
        public uint Phase => m_phase;
    }
}
