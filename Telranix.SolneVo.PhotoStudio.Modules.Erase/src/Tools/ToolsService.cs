/*
 * Maps erase view names to the active tool in a shared ToolManager. The getters test the type of
 * ActiveTool. The private setters look a tool up by type. Set records the name it was given so
 * that Last can apply it again.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools
{
	using System;
	using Telranix.SolneVo.DesignSurface.Tools;

	/// <summary>
	/// This service control wcich tool should be used in the erase module;
	/// Autoremove, cloneSTAMP or patch
	/// </summary>
	public class ToolsService
	{
		private readonly ToolManager _toolManager;
		private string _last;

		public ToolsService(ToolManager toolManager)
		{
			_toolManager = toolManager;
		}

		public bool IsCloneStampTool
		{
			get
			{
				return _toolManager.ActiveTool is CloneStampTool;
			}

			private set
			{
				// FindTool is queried by type; true selects CloneStampTool and false selects
				// DummyTool.
				_toolManager.ActiveTool = _toolManager.FindTool(value ? typeof(CloneStampTool) : typeof(DummyTool));
			}
		}

		public bool IsPatchTool
		{
			get
			{
				return _toolManager.ActiveTool is PatchTool;
			}

			private set
			{
				_toolManager.ActiveTool = _toolManager.FindTool(value ? typeof(PatchTool) : typeof(DummyTool));
			}
		}

		public bool IsBrushSelectionTool
		{
			get
			{
				return _toolManager.ActiveTool is BrushSelectionTool;
			}

			private set
			{
				_toolManager.ActiveTool = _toolManager.FindTool(value ? typeof(BrushSelectionTool) : typeof(DummyTool));
			}
		}

		public void Set(string viewName)
		{
			// A null, empty or whitespace name leaves both the tool and _last unchanged, so Last()
			// before any Set() does nothing.
			if (string.IsNullOrWhiteSpace(viewName))
				return;

			if (viewName.Equals("Erase_CloneView"))
			{
				IsCloneStampTool = true;
			}
			else if (viewName.Equals("Erase_PatchView"))
			{
				IsPatchTool = true;
			}
			else if (viewName.Equals("Erase_AutoAiView"))
			{
				IsBrushSelectionTool = true;
			}
			// The name is stored even when it matches none of the three views; replaying such a
			// name through Last changes no tool.
			_last = viewName;
		}

		public void Last()
		{
			Set(_last);
		}
	}
}
