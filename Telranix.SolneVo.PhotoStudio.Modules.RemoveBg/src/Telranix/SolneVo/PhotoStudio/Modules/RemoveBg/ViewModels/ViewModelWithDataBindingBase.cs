/*
 * Abstract view model base that passes its three services to ViewModelBase, then calls DataBind
 * during construction.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;


namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;

using System.Diagnostics.CodeAnalysis;
using Prism.Events;

public abstract class ViewModelWithDataBindingBase : ViewModelBase
{
    protected ViewModelWithDataBindingBase(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage)
        : base(imageSettingsService, eventAggregator, artBoardImageStorage)
    {
        // Runs before any subclass constructor body, so it cannot see state set there.
        DataBind();
    }
}
