using System;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Options for Drag and Drop operations
    /// </summary>
    public class DragDropOptions
    {
        /// <summary>
        /// Gets or sets the drag status.
        /// </summary>
        /// <value>The drag status.</value>
        public DragStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the current drag point.
        /// </summary>
        /// <value>The current drag point.</value>
        public Point CurrentDragPoint { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public FrameworkElement Source { get; set; }

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>The destination.</value>
        public FrameworkElement Destination { get; set; }

        /// <summary>
        /// Gets or sets the drag cue.
        /// </summary>
        /// <value>The drag cue.</value>
        public FrameworkElement DragCue { get; set; }

        /// <summary>
        /// Gets or sets the mouse click point.
        /// </summary>
        /// <value>The mouse click point.</value>
        public Point MouseClickPoint { get; set; }

        /// <summary>
        /// Gets or sets the data object.
        /// </summary>
        /// <value>The data object.</value>
        public Object DataObject { get; set; }

        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        public FrameworkElement ToolTip { get; set; }
    }

    /// <summary>
    /// Event Args for Drag and Drop events
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        /// <summary>
        /// Gets DragDropOptions
        /// </summary>
        public DragDropOptions Options { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="options">DragDropOptions</param>
        public DragDropEventArgs(DragDropOptions options)
        {
            // Stored as given without a null check; Options cannot be replaced after construction.
            Options = options;
        }
    }

    /// <summary>
    /// Event Args for Drag and Drop events
    /// </summary>
    public class DragDropQueryEventArgs: DragDropEventArgs
    {

        /// <summary>
        /// Gets or sets the query result.
        /// </summary>
        /// <value>The query result.</value>
        public bool? QueryResult { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="options">DragDropOptions</param>
        public DragDropQueryEventArgs(DragDropOptions options) : base(options)
        {
        }
    }
}
