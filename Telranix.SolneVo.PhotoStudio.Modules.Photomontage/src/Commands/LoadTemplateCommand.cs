using System.Linq;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

/// <summary>
/// Loads the template given as parameter (a TemplateDataItem or its id) into the page, through
/// the view model's TemplateId, so the switch is one undo step.
/// </summary>
public class LoadTemplateCommand : PhotomontageCommand
{
	public LoadTemplateCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	private static string GetTemplateId(object parameter)
	{
		return parameter as string ?? (parameter as TemplateDataItem)?.UniqueId;
	}

	/// <summary>
	/// Enabled only for a template the template data source lists.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
		if (!base.CanExecute(parameter))
			return false;
		string id = GetTemplateId(parameter);
		return id != null && DataSource<TemplateDataSource, TemplateDataItem>.Items.Any(t => t.UniqueId == id);
	}

	public override void Execute(object parameter)
	{
		ViewModel.TemplateId = GetTemplateId(parameter);
	}
}
