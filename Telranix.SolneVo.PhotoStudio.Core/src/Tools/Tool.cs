using System.Windows.Controls;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;

namespace Telranix.SolneVo.PhotoStudio.Core.Tools
{
	/// <summary>
	/// A tool to interact with the application.
	/// </summary>
	public abstract class Tool : UserControl, ITool
	{
		/// <summary>
		/// Tool that pushes its behavior onto the active view's event router while active.
		/// </summary>
		private readonly ToolContext toolContext;

		public SceneView ActiveView
		{
			get
			{
				return toolContext.ActiveView;
			}
		}

		public virtual bool IsActive
		{
			get
			{
				return true;
			}
		}

		public ToolContext ToolContext
		{
			get
			{
				return toolContext;
			}
		}

		bool ITool.IsVisible
		{
			get
			{
				return IsVisible;
			}
		}

		/// <summary>
		/// Creates a new instance
		/// </summary>
		protected Tool(ToolContext toolContext)
		{
			this.toolContext = toolContext;
		}

		/// <summary>
		/// Activates the tool.
		/// </summary>
		public virtual void Activate()
		{
			// With no active view, activation does nothing at all.
			if (ActiveView != null)
			{
				// Behavior is created before adorners rebuild and before OnActivate, which binds
				// DataContext to the router's active behavior, so it must be pushed first.
				ToolBehaviorBase toolBehavior = CreateToolBehavior();
				RebuildAdornerSets();
				if (ActiveView.EventRouter != null)
				{
					ActiveView.EventRouter.PushBehavior(toolBehavior);
				}
				OnActivate();
			}
		}

		/// <summary>
		/// Deactivates the tool.
		/// </summary>
		public virtual void Deactivate()
		{
			if (ActiveView != null)
			{
				// Unbinds before the behaviors are popped, then clears adorners; this is the
				// reverse of activation.
				OnDeactivate();
				if (ActiveView.EventRouter != null)
				{
					// Pops every behavior, not just the one this tool pushed.
					ActiveView.EventRouter.PopAllBehaviors();
				}
				ClearAdornerSets();
			}
		}

		public ToolBehaviorContext GetActiveViewContext()
		{
			return new ToolBehaviorContext(ToolContext, this, ActiveView);
		}

		/// <summary>
		/// Creates a new behavior for this tool.
		/// </summary>
		public abstract ToolBehaviorBase CreateToolBehavior();

		/// <summary>
		/// Overridable method for performing tasks on tool activation
		/// </summary>
		protected virtual void OnActivate()
		{
			base.DataContext = ActiveView?.EventRouter?.ActiveBehavior;
		}

		/// <summary>
		/// Overridable method for performing tasks on toolr deactivation
		/// </summary>
		protected virtual void OnDeactivate()
		{
			base.DataContext = null;
		}

		/// <summary>
		/// When overridden in a derived class, rebuilds the set of adorners to be shown for this tool.
		/// </summary>
		protected virtual void RebuildAdornerSets()
		{
		}

		/// <summary>
		/// When overridden in a derived class, removes the set of adorners shown for this tool.
		/// </summary>
		protected virtual void ClearAdornerSets()
		{
		}
	}
}
