using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Views;

namespace Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors
{
    /// <summary>
    /// Pans the artboard by following the pointer during a left-button drag, scaled by the zoom
    /// captured when the button went down.
    /// </summary>
    public class PanToolBehavior : ToolBehavior
    {
		#region Constructors
		public PanToolBehavior(ToolBehaviorContext toolContext)
			: base(toolContext)
		{
		}
		#endregion

		#region Properties
		public PhotoStudioView ActiveView => (PhotoStudioView)base.ActiveView;
		#endregion

		#region Methods
		protected override void OnAttach()
		{
			base.OnAttach();
		}

		protected override void OnDetach()
		{
			base.OnDetach();
		}

		protected override bool OnDrag(System.Windows.Point dragStartPosition, System.Windows.Point dragCurrentPosition)
		{
			// Pan the artboard to reflect drag distance
			System.Windows.Vector delta = dragCurrentPosition - mousePreviousPos;

			// IsInScroll stays true for the whole drag and is cleared only in OnDragEnd.
			ActiveView.Artboard.IsInScroll = true;
			// Subtracting moves the content with the pointer. For example, a drag of 10 px right
			// at zoom 2 lowers the horizontal offset by 20.
			ActiveView.Artboard.ScrollToHorizontalOffset(ActiveView.Artboard.HorizontalOffset - delta.X * zoom);
			ActiveView.Artboard.ScrollToVerticalOffset(ActiveView.Artboard.VerticalOffset - delta.Y * zoom);

			// Keep tracking of the total delta
			xInit -= -delta.X * zoom;
			yInit -= -delta.Y * zoom;

			// Use this point as the new previous position
			mousePreviousPos = dragCurrentPosition;

			return true;
		}

		protected override bool OnButtonDown(System.Windows.Point pointerPosition, int clickCount)
		{
			// Save current values
			xInit = ActiveView.Artboard.HorizontalOffset;
			yInit = ActiveView.Artboard.VerticalOffset;
			// Zoom is read only here, so a zoom change during a drag takes effect from the next
			// button press.
			zoom = ActiveView.Artboard.ZoomFactor;
			mouseInitPos = pointerPosition;
			mousePreviousPos = pointerPosition;

			return true;
		}

		protected override bool OnClickEnd(System.Windows.Point pointerPosition, int clickCount)
		{
			return base.OnClickEnd(pointerPosition, clickCount);
		}

		protected override bool OnDragEnd(System.Windows.Point dragStartPosition, System.Windows.Point dragEndPosition)
		{
			// This pairs with the IsInScroll = true set in OnDrag. The scroll info is refreshed once
			// the drag is over.
			ActiveView.Artboard.IsInScroll = false;
			ActiveView.Artboard.InvalidateScrollInfo();
			return base.OnDragEnd(dragStartPosition, dragEndPosition);
		}

		protected override void OnResume()
		{
			base.OnResume();
		}
		#endregion

		#region Fields
		double xInit;
		double yInit;
		double zoom;
		private System.Windows.Point mouseInitPos;
		private System.Windows.Point mousePreviousPos;
		#endregion

	}
}
