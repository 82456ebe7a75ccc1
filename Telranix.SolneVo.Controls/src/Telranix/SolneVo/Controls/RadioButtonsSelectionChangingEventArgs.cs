using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Arguments of RadioButtons.SelectionChanging; setting Cancel keeps the current selection.
    /// </summary>
    public class RadioButtonsSelectionChangingEventArgs : EventArgs
    {
        public RadioButtonsSelectionChangingEventArgs(object oldItem, object newItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; }

        public object NewItem { get; }

        public bool Cancel { get; set; }
    }
}
