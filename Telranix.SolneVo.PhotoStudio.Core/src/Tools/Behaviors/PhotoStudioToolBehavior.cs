/*
 * Turns raw design-surface input into overridable hooks for photo-studio tools. Each Handle method
 * maps its positions through GetPoint and stores the mapped point in PointerPosition, which raises
 * a change notification. It then calls the matching hook from ToolBehaviorBase or from this class,
 * and finally asks WPF to refresh the mouse cursor so any cursor change made by the hook shows at
 * once. Drags also stop or start the motionless auto-scroll and notify IsDragging. Weak
 * PropertyChanged events are routed to OnReceivePropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telranix.SolneVo.DesignSurface.Tools;

namespace Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors
{
	public class PhotoStudioToolBehavior : ToolBehaviorBase, IWeakEventListener
	{
		private Point? _pointerPosition;

		public override double MouseMoveInterval
		{
			get
			{
				return 0.0;
			}
		}

		public Point? PointerPosition
		{
			get
			{
				return _pointerPosition;
			}
			set
			{
				SetAndRaisePropertyChanged(ref _pointerPosition, value, "PointerPosition");
			}
		}

		public PhotoStudioToolBehavior(ToolBehaviorContext toolContext)
			: base(toolContext)
		{
		}

		/// <summary>
		/// This is an identity mapping. Derived tools can override it to convert every incoming
		/// position before it is stored or passed to a hook.
		/// </summary>
		protected virtual Point GetPoint(Point point)
		{
			return point;
		}

		protected override bool OnKey(KeyEventArgs args)
		{
			// Splits the WPF key event into the key and its pressed state, so derived tools
			// override the simpler overload.
			return OnKey(args.Key, args.IsDown);
		}

		protected virtual bool OnKey(Key key, bool isDown)
		{
			return false;
		}

		public override bool HandleKey(KeyEventArgs args)
		{
			bool result = OnKey(args);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleLeftButtonDown(Point position)
		{
			// Reset on each press so that the first drag step after it always reaches OnDrag
			// instead of auto-scrolling.
			base.HasMouseMovedAfterDown = false;
			position = GetPoint(position);
			PointerPosition = position;
			bool result = OnButtonDown(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			dragStartPosition = GetPoint(dragStartPosition);
			dragEndPosition = GetPoint(dragEndPosition);
			PointerPosition = dragEndPosition;
			StopMotionlessAutoScroll();
			IsDraggingChanged();
			bool result = OnDragEnd(dragStartPosition, dragEndPosition);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleClickEnd(Point position, int clickCount)
		{
			position = GetPoint(position);
			PointerPosition = position;
			bool result = OnClickEnd(position, clickCount);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			dragStartPosition = GetPoint(dragStartPosition);
			dragCurrentPosition = GetPoint(dragCurrentPosition);
			PointerPosition = dragCurrentPosition;
			// Auto-scroll is only considered once at least one drag step has already run. While it
			// is active, OnDrag is skipped and true is returned.
			if (base.HasMouseMovedAfterDown && ShouldMotionlessAutoScroll())
			{
				StartMotionlessAutoScroll(dragStartPosition, dragCurrentPosition);
				return true;
			}
			StopMotionlessAutoScroll();
			try
			{
				IsDraggingChanged();
				bool result = OnDrag(dragStartPosition, dragCurrentPosition, false);
				InputManager.Current.PrimaryMouseDevice.UpdateCursor();
				return result;
			}
			finally
			{
				// Set in finally so it holds even when OnDrag throws, marking that a drag step has
				// been processed since the press.
				base.HasMouseMovedAfterDown = true;
			}
		}

		public override bool HandleHover(Point position)
		{
			position = GetPoint(position);
			PointerPosition = position;
			bool result = OnHover(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleHoverExit()
		{
			// No position exists after the pointer leaves, so the stored point is cleared to null.
			PointerPosition = null;
			bool result = OnHoverExit();
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleMouseWheel(Point position, int delta)
		{
			position = GetPoint(position);
			PointerPosition = position;
			bool result = OnMouseWheel(position, delta);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleRightButtonDown(Point position)
		{
			position = GetPoint(position);
			PointerPosition = position;
			bool result = OnRightButtonDown(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public override bool HandleRightButtonUp(Point position)
		{
			position = GetPoint(position);
			PointerPosition = position;
			bool result = OnRightButtonUp(position);
			InputManager.Current.PrimaryMouseDevice.UpdateCursor();
			return result;
		}

		public void IsDraggingChanged()
		{
			RaisePropertyChanged("IsDragging");
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Only deliveries from PropertyChangedEventManager are handled; any other manager gets
			// false.
			if (managerType == typeof(PropertyChangedEventManager))
			{
				return OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName);
			}
			return false;
		}

		protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			return false;
		}
	}
}
