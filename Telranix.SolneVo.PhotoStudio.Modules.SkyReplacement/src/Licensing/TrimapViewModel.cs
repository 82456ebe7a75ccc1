/*
 * Connects a sky-replacement trimap panel to the tool manager and to the trimap behavior carried
 * by the active tool. On initialization it listens to the shared trimap settings and switches the
 * active tool to match the UseTrimap flag. It also follows active-tool changes, so BrushSize and
 * the three label flags read and write the current behavior. Change notifications from the
 * behavior and the settings arrive through weak listeners and are raised again under this view
 * model's property names. Uninitialization removes these hooks and can fall back to the pan tool.
 */
using System;
using System.ComponentModel;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.Behaviors;
using Prism.Regions;

namespace Licensing;

internal class TrimapViewModel : SkyReplacementViewModelBase, INavigationAware
{
	private readonly ToolManager _toolManager;

	private TrimapBehavior _trimapBehavior;

	/// <summary>
	/// Null means navigation supplied no "EditSelectionEnabled" parameter, so OnActiveViewChanged
	/// leaves UseTrimap as it is.
	/// </summary>
	private bool? _editSelectionEnabled;

	private bool _isInitialized;

	private Tool GetActiveTool()
	{
		return _toolManager.ActiveTool as Tool;
	}

	private ToolBehaviorBase GetActiveToolBehavior()
	{
		// Null when no tool is active or its DataContext is not a ToolBehaviorBase; callers cast
		// with as, so any other behavior also ends up as null.
		return GetActiveTool()?.DataContext as ToolBehaviorBase;
	}

	public TrimapViewModel(IViewService viewService, ToolManager toolManager)
		: base(viewService)
	{
		_toolManager = toolManager;
	}

	public void OnNavigatedTo(NavigationContext navigationContext)
	{
		if (navigationContext.Parameters.TryGetValue<bool>("EditSelectionEnabled", out var value))
		{
			_editSelectionEnabled = value;
		}
	}

	public bool IsNavigationTarget(NavigationContext navigationContext)
	{
		// Returning true lets Prism reuse this instance for every navigation to the view.
		return true;
	}

	public void OnNavigatedFrom(NavigationContext navigationContext)
	{
	}

	protected override void OnActiveViewChanged()
	{
		base.OnActiveViewChanged();
		if (_editSelectionEnabled.HasValue)
		{
			// The setter stores the flag and switches tools; the notification is raised explicitly
			// afterwards.
			UseTrimap = _editSelectionEnabled.Value;
			OnPropertyChanged("UseTrimap");
		}
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		// Must be set before UpdateActiveTool, which activates the trimap tool only once
		// initialized.
		_isInitialized = true;
		OnPropertyChanged("UseTrimap");
		PropertyChangedEventManager.AddListener(Settings.Trimap, this, "UseTrimap");
		UpdateActiveTool();
		SetTrimapBehavior(GetActiveToolBehavior() as TrimapBehavior);
		_toolManager.ActiveToolChanged += OnActiveToolChanged;
	}

	private void OnActiveToolChanged(object sender, ToolEventArgs e)
	{
		SetTrimapBehavior(GetActiveToolBehavior() as TrimapBehavior);
	}

	protected override void OnUninitialized()
	{
		_toolManager.ActiveToolChanged -= OnActiveToolChanged;
		SetTrimapBehavior(null);
		PropertyChangedEventManager.RemoveListener(Settings.Trimap, this, "UseTrimap");
		// Cleared before UpdateActiveTool so that call takes its else branch and leaves the trimap
		// tool for the pan tool.
		_isInitialized = false;
		UpdateActiveTool();
		base.OnUninitialized();
	}

	public TrimapBehavior GetTrimapBehavior()
	{
		return _trimapBehavior;
	}

	public void SetTrimapBehavior(TrimapBehavior behavior)
	{
		// Returning early on the same instance keeps its listeners from being added twice.
		if (_trimapBehavior == behavior)
		{
			return;
		}
		if (_trimapBehavior != null)
		{
			PropertyChangedEventManager.RemoveListener(_trimapBehavior, this, "BrushSize");
			PropertyChangedEventManager.RemoveListener(_trimapBehavior, this, "Label");
		}
		_trimapBehavior = behavior;
		if (_trimapBehavior != null)
		{
			OnPropertyChanged("BrushSize");
			OnPropertyChanged("ForegroundSelected");
			OnPropertyChanged("SkySelected");
			OnPropertyChanged("EdgeSelected");
			PropertyChangedEventManager.AddListener(_trimapBehavior, this, "BrushSize");
			PropertyChangedEventManager.AddListener(_trimapBehavior, this, "Label");
		}
	}

	/// <summary>
	/// Returns true when the sender is handled here; any other sender goes to the base class.
	/// </summary>
	protected override bool OnReceivePropertyChanged(object sender, string propertyName)
	{
		TrimapBehavior trimapBehavior = GetTrimapBehavior();
		if (sender == trimapBehavior)
		{
			// The three selection flags all derive from Label, so one Label change raises all of
			// them.
			if (propertyName == "Label")
			{
				OnPropertyChanged("ForegroundSelected");
				OnPropertyChanged("SkySelected");
				OnPropertyChanged("EdgeSelected");
			}
			else
			{
				OnPropertyChanged(propertyName);
			}
			return true;
		}
		if (sender == Settings.Trimap)
		{
			OnPropertyChanged(propertyName);
			if (propertyName == "UseTrimap")
			{
				UpdateActiveTool();
			}
			return true;
		}
		return base.OnReceivePropertyChanged(sender, propertyName);
	}

	public bool UseTrimap
	{
		get
		{
			return Settings?.Trimap.UseTrimap ?? false;
		}
		set
		{
			if (Settings != null)
			{
				Settings.Trimap.UseTrimap = value;
				UpdateActiveTool();
			}
		}
	}

	public int BrushSize
	{
		get
		{
			TrimapBehavior trimapBehavior = GetTrimapBehavior();
			// Without a trimap behavior the panel shows a size of 1, and writes are dropped.
			return (trimapBehavior != null) ? trimapBehavior.BrushSize : 1;
		}
		set
		{
			TrimapBehavior trimapBehavior = GetTrimapBehavior();
			if (trimapBehavior != null)
			{
				trimapBehavior.BrushSize = value;
			}
		}
	}

	public bool ForegroundSelected
	{
		get
		{
			// With no behavior, null == 255 is false, so all three flags read false.
			return GetTrimapBehavior()?.Label == 255;
		}
		set
		{
			TrimapBehavior trimapBehavior = GetTrimapBehavior();
			// Only a true write acts; writing false changes nothing, so Label moves only when
			// another flag is set true.
			if (value && trimapBehavior != null)
			{
				trimapBehavior.Label = 255;
			}
		}
	}

	public bool SkySelected
	{
		get
		{
			return GetTrimapBehavior()?.Label == 0;
		}
		set
		{
			TrimapBehavior trimapBehavior = GetTrimapBehavior();
			if (value && trimapBehavior != null)
			{
				trimapBehavior.Label = 0;
			}
		}
	}

	public bool EdgeSelected
	{
		get
		{
			return GetTrimapBehavior()?.Label == 128;
		}
		set
		{
			TrimapBehavior trimapBehavior = GetTrimapBehavior();
			if (value && trimapBehavior != null)
			{
				trimapBehavior.Label = 128;
			}
		}
	}

	private void UpdateActiveTool()
	{
		// Example: with UseTrimap true after initialization and the pan tool active, the trimap
		// tool found by type becomes active.
		if (Settings.Trimap.UseTrimap && _isInitialized)
		{
			if (_toolManager.ActiveTool != _toolManager.FindTool(typeof(Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.TrimapTool)))
			{
				_toolManager.ActiveTool = _toolManager.FindTool(typeof(Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.TrimapTool));
			}
		}
		else if (_toolManager.ActiveTool == _toolManager.FindTool(typeof(Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.TrimapTool)))
		{
			// Switches away only when the trimap tool is the active one; any other active tool is
			// left alone.
			_toolManager.ActiveTool = _toolManager.FindTool(typeof(PanTool));
		}
	}
}
