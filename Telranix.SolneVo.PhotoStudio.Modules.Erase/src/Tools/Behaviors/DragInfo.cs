/*
 * Holds a snapshot of one move drag for the patch tool: where the drag began, where the pointer is
 * now, the pointer's offset inside the selection, the selection's outline and image, and whether
 * the selection is the source.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
	public class DragInfo
	{
		private Point _dragStartPosition;

		private Point _dragCurrentPosition;

		/// <summary>
		/// Pointer position minus the selection bounds' top-left at button-down, or zero when the
		/// selection was empty.
		/// </summary>
		private Vector _adornerOffset;

		private Geometry _selectionGeometry;

		private BitmapSource _selectionImage;

		/// <summary>
		/// Copied from the tool's IsSource on each drag event.
		/// </summary>
		private bool _isSource;

		public Point DragStartPosition
		{
			get
			{
				return _dragStartPosition;
			}
			set
			{
				_dragStartPosition = value;
			}
		}

		public Point DragCurrentPosition
		{
			get
			{
				return _dragCurrentPosition;
			}
			set
			{
				_dragCurrentPosition = value;
			}
		}

		public Vector AdornerOffset
		{
			get
			{
				return _adornerOffset;
			}
			set
			{
				_adornerOffset = value;
			}
		}

		public Geometry SelectionGeometry
		{
			get
			{
				return _selectionGeometry;
			}
			set
			{
				_selectionGeometry = value;
			}
		}

		public BitmapSource SelectionImage
		{
			get
			{
				return _selectionImage;
			}
			set
			{
				_selectionImage = value;
			}
		}

		public bool IsSource
		{
			get
			{
				return _isSource;
			}
			set
			{
				_isSource = value;
			}
		}
	}
}
