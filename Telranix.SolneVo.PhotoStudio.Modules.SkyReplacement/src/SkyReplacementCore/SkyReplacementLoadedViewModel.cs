using System.Windows;
using System.Windows.Threading;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

namespace SkyReplacementCore;

internal class SkyReplacementLoadedViewModel : PhotoStudioLoadedUnloadedViewModel<SkyReplacementDocument, SkyReplacementView, SkyReplacementViewModel>
{
	protected RenderingEngine RenderingEngine
	{
		get
		{
			return base.ActiveViewModel?.Engine;
		}
	}

	protected Settings Settings
	{
		get
		{
			return base.ActiveDocument?.Settings;
		}
	}

	/// <summary>
	/// Initializes the instance.
	/// </summary>
	/// <param name="viewService">
	/// The service which handles the views. 
	/// </param>
	public SkyReplacementLoadedViewModel(IViewService viewService)
		: base(viewService)
	{
	}

	/// <summary>
	/// Called after active view of <see cref="P:Telranix.SolneVo.PhotoStudio.Core.Mvvm.PhotoStudioViewModel`3.ActiveViewModel" /> changed.
	/// </summary>
	protected override void OnActiveViewChanged()
	{
		base.OnActiveViewChanged();
		// Both properties are computed from the active view and document rather than stored, so
		// bindings must be told when those change.
		RaisePropertyChanged("RenderingEngine");
		RaisePropertyChanged("Settings");
	}

	/// <summary>
	/// Called after uninitialized.
	/// </summary>
	protected override void OnUninitialized()
	{
		base.OnUninitialized();
		// Detaching keeps the engine from calling into this view model after it is uninitialized.
		RenderingEngine.RenderCompleted -= OnRenderCompleted;
	}

	/// <summary>
	/// Called after initialized.
	/// </summary>
	protected override void OnInitialized()
	{
		base.OnInitialized();
		// Renders that finished before this handler is attached raise no event, so a ready engine
		// gets one refresh right away.
		if (RenderingEngine.State == RenderingEngineState.Ready)
		{
			RefreshRendering();
		}
		// From here on, every completed render triggers RefreshRendering.
		RenderingEngine.RenderCompleted += OnRenderCompleted;
	}

	protected virtual void OnModelLoaded()
	{
	}

	/// <summary>
	/// Called when <see cref="E:Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.RenderingEngine.RenderCompleted" /> raised.
	/// </summary>
	private void OnRenderCompleted(object sender, RenderCompletedEventArgs e)
	{
		RefreshRendering();
	}

	/// <summary>
	/// Override to update what is shown; it runs on initialize when the engine is ready and after
	/// each completed render.
	/// </summary>
	protected virtual void RefreshRendering()
	{
	}
}
