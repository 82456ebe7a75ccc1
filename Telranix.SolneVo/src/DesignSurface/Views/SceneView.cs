using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.DesignSurface.Views;

/// <summary>
/// Cursor access and the root container lookup all go through Artboard, so a derived view must set
/// it first; the lookup casts it to ContentControl.
/// </summary>
public abstract class SceneView : DocumentView
{
	protected SceneView(SceneViewModel viewModel)
		: base(viewModel.Document)
	{
		ViewModel = viewModel;
		// The module commands reach their view through the view model.
		viewModel.DefaultView = this;
	}

	#region Public properties

	/// <summary>
	/// Artboard
	/// </summary>
	public abstract ScrollView Artboard { get; set; }
	/// <summary>
	/// View Model associated to the view
	/// </summary>
	public SceneViewModel ViewModel { get; protected set; }
	/// <summary>
	/// Document associated to the view
	/// </summary>
	public SceneDocument Document => ViewModel?.Document;
	/// <summary>
	/// Routes or stops mouse events depending of the current tool
	/// </summary>
	public EventRouter EventRouter { get; protected set; }

	/// <summary>
	/// Returns the root object of the artboard: a scene node container
	/// </summary>
	public virtual FrameworkElement ViewRootContainer => ((ContentControl)Artboard).Content as FrameworkElement;

	/// <summary>
	/// True: design surface is editable / False: design surface is non editable (photos can still be streched during rotation)
	/// </summary>
	public virtual bool IsDesignSurfaceEnabled => true;

	/// <summary>
	/// True when we should not update missing layers info because we need to repare root node before
	/// </summary>
	public virtual bool IsRootInvalid => false;

	#endregion

	#region Protected methods

	protected override void DisposeManagedResources()
	{
		// Assumes ViewModel is set; after disposing it, the model and router references are
		// cleared so the view no longer holds them.
		base.DisposeManagedResources();
		ViewModel.Dispose();
		ViewModel = null;
		EventRouter = null;
	}

	#endregion

	/// <summary>
	/// Returns The Artboard cursor
	/// </summary>
	/// <returns></returns>
	public Cursor GetCursor()
	{
		return Artboard.Cursor;
	}

	/// <summary>
	/// Sets the Artboard cursor
	/// </summary>
	/// <param name="cursor"></param>
	public virtual void SetCursor(Cursor cursor)
	{
		// Overridable; the base writes straight to the artboard, where GetCursor reads it back.
		Artboard.Cursor = cursor;
	}
}
