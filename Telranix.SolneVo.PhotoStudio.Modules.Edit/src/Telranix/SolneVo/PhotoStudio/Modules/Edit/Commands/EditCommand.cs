/*
 * Base class for edit-module commands. It narrows the scene command's view model to EditViewModel
 * and gives derived commands shortcuts to the view, document, settings and tool manager, which are
 * read again on each use.
 */
using System;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{

    public class EditCommand : SceneCommand
    {
        #region Ctors
        public EditCommand(EditViewModel vm)
            : base(vm)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is null when the base view model is not an EditViewModel. View then yields null,
        /// but Document, Settings, ToolManager and IsInCropTool dereference it directly and throw.
        /// </summary>
        protected EditViewModel ViewModel => base.ViewModel as EditViewModel;

        protected EditView View => ViewModel?.DefaultView as EditView;
        protected EditDocument Document => ViewModel.Document;
        protected EditSettings Settings => Document?.Settings;
        protected ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;
        protected bool IsInCropTool => ToolManager.ActiveTool is EditViewModels.CropTool;
        /// <summary>
        /// The text comes from the runtime type name, so FlipXCommand yields "FlipX".
        /// </summary>
        protected string UndoString => GetType().Name.Replace("Command", "");
        #endregion
    }
}
