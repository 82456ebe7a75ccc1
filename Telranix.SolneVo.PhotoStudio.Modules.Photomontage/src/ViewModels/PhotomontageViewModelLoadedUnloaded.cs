/*
 * Exposes the active photomontage view's navigator brush to bindings, on top of a generic
 * loaded/unloaded base view model built from the view service. When the active view changes, the
 * override below first lets the base class handle the change. It then raises a change for
 * NavigatorBrush, so bound controls reread the brush from whatever view ActiveView now returns.
 */
#region Imports

using System.Windows.Media;
using Telranix.SolneVo.Documents;
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

#endregion

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    // Loaded/Unloaded viewmodel to subscribe to these events for our view.
    sealed class PhotomontageViewModelLoadedUnloaded : PhotoStudioLoadedUnloadedViewModel<PhotomontageDocument, PhotomontageView, PhotomontageViewModel>
    {
        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="viewService">The view service.</param>
        public PhotomontageViewModelLoadedUnloaded(IViewService viewService)
            : base(viewService)
        {
            Trace.PublicMember();
        }

        #endregion

        #region Change events handling

        protected override void OnActiveViewChanged()
        {
            base.OnActiveViewChanged();
            OnPropertyChanged(nameof(NavigatorBrush));
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Null when there is no active view, because of the null-conditional read.
        /// </summary>
        public VisualBrush NavigatorBrush => ActiveView?.NavigatorBrush;

        #endregion
    }
}
