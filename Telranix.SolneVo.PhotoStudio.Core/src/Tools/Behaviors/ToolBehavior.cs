using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telranix.SolneVo.DesignSurface.Tools;

namespace Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors
{
    /// <summary>
    /// Each public Handle* method maps the point through GetPoint, then calls the matching
    /// overridable On* handler. The handler's result is returned as whether the event was consumed.
    /// </summary>
    public class ToolBehavior : ToolBehaviorBase, IWeakEventListener
    {
		#region Constructors
		public ToolBehavior(ToolBehaviorContext toolContext) : base(toolContext)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// This holds the last mapped pointer position. It is null after the pointer leaves the
		/// view. Setting it raises PropertyChanged.
		/// </summary>
		public Point? PointerPosition
		{
			get { return this.pointerPosition; }
			set { this.SetAndRaisePropertyChanged(ref this.pointerPosition, value); }
		}
		private Point? pointerPosition;
		#endregion

		#region Methods
		/// <summary>
		/// Override this to change the coordinates every handler receives. By default the point
		/// passes through unchanged.
		/// </summary>
		protected virtual Point GetPoint(Point point)
		{
            return point;
		}

		/// <summary>
		/// The cursor is refreshed after the handler runs, so it reflects any state the key
		/// changed.
		/// </summary>
		public override bool HandleKey(KeyEventArgs args)
		{
			bool response = OnKeyCore(args);
			// If the handler throws, this refresh is skipped, because there is no finally block.
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		protected virtual bool OnKeyCore(KeyEventArgs args)
		{
			return OnKey(args.Key, args.IsDown);
		}

		/// <summary>
		/// Gets or sets whether mouse has moved after down
		/// </summary>
		public bool HasMouseMovedAfterDown
		{
			get { return this.hasMouseMovedAfterDown; }
			set { this.hasMouseMovedAfterDown = value; }
		}

		protected virtual bool OnKey(Key key, bool isDown)
		{
			return false;
		}

		/// <summary>
		/// A new press clears HasMouseMovedAfterDown, so it reflects only movement within the
		/// current press.
		/// </summary>
		public override bool HandleLeftButtonDown(Point position, int clickCount)
		{
			this.HasMouseMovedAfterDown = false;

			position = this.GetPoint(position);
			// The position is stored before the handler runs, so the handler and any
			// PropertyChanged listeners see the current point.
			this.PointerPosition = position;

			bool response = OnButtonDown(position, clickCount);
			// The cursor is refreshed after the handler, so a cursor chosen from the handler's new
			// state shows at once.
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		/// <summary>
		/// Is called when the end of a drag operation is recognized inside the associated view.
		/// </summary>
		/// <param name="dragStartPosition">infoBox drag start position.</param>
		/// <param name="dragEndPosition">infoBox drag end position.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			dragStartPosition = this.GetPoint(dragStartPosition);
			dragEndPosition = this.GetPoint(dragEndPosition);
			this.PointerPosition = dragEndPosition;

			bool response = OnDragEnd(dragStartPosition, dragEndPosition);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		/// <summary>
		/// Is called when the Click is handled.
		/// </summary>
		/// <param name="position">infoBox point.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleClickEnd(Point position, int clickCount)
		{
			position = this.GetPoint(position);
			this.PointerPosition = position;

			bool response = OnClickEnd(position, clickCount);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		/// <summary>
		/// Is called when the mouse has been dragged inside the associated view.
		/// </summary>
		/// <param name="dragStartPosition">infoBox drag start point.</param>
		/// <param name="dragCurrentPosition">infoBox current drag point.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			// This stays false if GetPoint or OnDrag throws. The exception still propagates.
			bool response = false;
			try
			{
				dragStartPosition = GetPoint(dragStartPosition);
				dragCurrentPosition = GetPoint(dragCurrentPosition);
				this.PointerPosition = dragCurrentPosition;

				response = OnDrag(dragStartPosition, dragCurrentPosition);
				InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			}
			finally
			{
				// This is set in finally, so HasMouseMovedAfterDown becomes true even when the
				// handler throws. It is set after OnDrag, so during the first drag event the
				// handler still reads false.
				this.HasMouseMovedAfterDown = true;
			}
			return response;
		}

		/// <summary>
		/// Is called when the mouse hovers the associated view.
		/// </summary>
		/// <param name="position">infoBox point.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleHover(Point position)
		{
			position = GetPoint(position);
			this.PointerPosition = position;

			bool response = OnHover(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		/// <summary>
		/// Is called when the mouse hovers exits the associated view.
		/// </summary>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleHoverExit()
		{
			// Null marks that the pointer is outside the view.
			this.PointerPosition = null;

			bool response = OnHoverExit();
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		public override bool HandleMouseWheel(Point position, int delta)
		{
			position = GetPoint(position);
			this.PointerPosition = position;

			bool response = OnMouseWheel(position, delta);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		/// <summary>
		/// Is called when the right mouse button is pressed.
		/// </summary>
		/// <param name="position">the pointer position.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleRightButtonDown(Point position)
		{
			position = this.GetPoint(position);
			this.PointerPosition = position;

			bool response = OnRightButtonDown(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		/// <summary>
		/// Is called when the right mouse button is released.
		/// </summary>
		/// <param name="position">the pointer position.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		public override bool HandleRightButtonUp(Point position)
		{
			position = this.GetPoint(position);
			this.PointerPosition = position;

			bool response = OnRightButtonUp(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return response;
		}

		protected virtual bool OnHoverExit()
		{
			return false;
		}

		protected virtual bool OnMouseWheel(Point position, int delta)
		{
			return false;
		}

		protected virtual bool OnButtonDown(Point position, int clickCount)
		{
			return false;
		}

		protected virtual bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			return false;
		}

		/// <summary>
		/// Is called when the end of a drag operation is recognized inside the associated view.
		/// </summary>
		/// <param name="dragStartPosition">infoBox drag start position.</param>
		/// <param name="dragEndPosition">infoBox drag end position.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		protected virtual bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			return false;
		}

		/// <summary>
		/// Is called when the click is handled.
		/// </summary>
		/// <param name="position">infoBox point.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		protected virtual bool OnClickEnd(Point position, int clickCount)
		{
			return false;
		}

		protected virtual bool OnHover(Point position)
		{
			return false;
		}

		/// <summary>
		/// Is called when the right mouse button is pressed.
		/// </summary>
		/// <param name="pointerPosition">the pointer position.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		protected virtual bool OnRightButtonDown(Point pointerPosition)
		{
			return false;
		}

		/// <summary>
		/// Is called when the right mouse button is released.
		/// </summary>
		/// <param name="pointerPosition">the pointer position.</param>
		/// <returns>true when consumed the event, otherwise false.</returns>
		protected virtual bool OnRightButtonUp(Point pointerPosition)
		{
			return false;
		}

		/// <summary>
		/// The Artboard* handlers only map the point. Unlike the handlers above, they neither
		/// update PointerPosition nor refresh the cursor.
		/// </summary>
		public override bool HandleArtboardLeftButtonDown(Point position, int clickCount)
		{
			position = GetPoint(position);
			return OnArtboardButtonDown(position, clickCount);
		}

		public override bool HandleArtboardRightButtonDown(Point position)
		{
			position = GetPoint(position);
			return OnArtboardRightButtonDown(position);
		}

		public override bool HandleArtboardClickEnd(Point position, int clickCount)
		{
			position = GetPoint(position);
			return OnArtboardClickEnd(position, clickCount);
		}

		public override bool HandleArtboardMouseWheel(Point position, int delta)
		{
			position = GetPoint(position);
			return OnArtboardMouseWheel(position, delta);
		}

		public override bool HandleArtboardDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			dragStartPosition = GetPoint(dragStartPosition);
			dragCurrentPosition = GetPoint(dragCurrentPosition);
			return OnArtboardDrag(dragStartPosition, dragCurrentPosition);
		}

		public override bool HandleArtboardDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			dragStartPosition = GetPoint(dragStartPosition);
			dragEndPosition = GetPoint(dragEndPosition);
			return OnArtboardDragEnd(dragStartPosition, dragEndPosition);
		}

		public override bool HandleArtboardHover(Point position)
		{
			position = GetPoint(position);
			return OnArtboardHover(position);
		}

		protected virtual bool OnArtboardButtonDown(Point pointerPosition, int clickCount)
		{
			return false;
		}

		protected virtual bool OnArtboardRightButtonDown(Point pointerPosition)
		{
			return false;
		}

		protected virtual bool OnArtboardClickEnd(Point pointerPosition, int clickCount)
		{
			return false;
		}

		protected virtual bool OnArtboardDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			return false;
		}

		protected virtual bool OnArtboardDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			return false;
		}

		protected virtual bool OnArtboardHover(Point pointerPosition)
		{
			return false;
		}

		protected virtual bool OnArtboardMouseWheel(Point pointerPosition, int delta)
		{
			return false;
		}

		/// <summary>
		/// This re-raises PropertyChanged for IsDragging so bindings pick up the new drag state.
		/// </summary>
		public override void IsDraggingChanged()
		{
			this.RaisePropertyChanged(nameof(IsDragging));
		}
		#endregion

		#region PropertyChanged of Artboard
		/// <summary>
		/// Only events from PropertyChangedEventManager are forwarded. Returning false for any
		/// other manager reports the event as not handled.
		/// </summary>
		public bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				// The cast assumes every event from this manager carries PropertyChangedEventArgs.
				return OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName);
			}
			return false;
		}

		protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			return false;
		}
		#endregion

		#region Fields
		bool hasMouseMovedAfterDown = false;
		#endregion
	}
}
