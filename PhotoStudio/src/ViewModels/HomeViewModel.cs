/*
 * Lists the installed modules in ascending Priority order and opens the editor for the one the
 * user picks. OpenModule shows a file dialog and checks the chosen file against the module. It
 * then activates the module and navigates the main content region to the editor, passing the
 * module's view names and the image path. Navigation errors go to the bug report service.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Regions;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Constants;
using Telranix.SolneVo.PhotoStudio.Core.Services;

namespace Telranix.SolneVo.PhotoStudio.Shell.ViewModels
{
    /// <summary>
    /// The home view: the modules by priority. Picking one asks for a photo the module accepts,
    /// activates the module and opens the editor on it.
    /// </summary>
    public class HomeViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IFileDialogService _fileDialogService;
        private readonly IBugReportService _bugReportService;

        public HomeViewModel(IEnumerable<IModuleDefinition> modules, IRegionManager regionManager, IFileDialogService fileDialogService, IBugReportService bugReportService)
        {
            _bugReportService = bugReportService;
            _regionManager = regionManager;
            _fileDialogService = fileDialogService;
            // Filtered and sorted once at construction, so this list stays fixed for the instance.
            Modules = modules.Where(m => m.IsInstalled).OrderBy(m => m.Priority).ToList();
            OpenModuleCommand = new DelegateCommand<IModuleDefinition>(OpenModule);
        }

        public IReadOnlyList<IModuleDefinition> Modules { get; }

        public DelegateCommand<IModuleDefinition> OpenModuleCommand { get; }

        private void OpenModule(IModuleDefinition module)
        {
            // A cancelled dialog leaves everything unchanged.
            if (!_fileDialogService.OpenFileDialog())
            {
                return;
            }
            string path = _fileDialogService.FilePath;
            // A rejected file shows a message with its path, and the module stays inactive.
            if (!module.IsAcceptableImageFile(path))
            {
                _fileDialogService.ShowMessage(path);
                return;
            }
            // Activation must come before navigation, because EditorViewModel finds its module
            // through IsActive.
            module.Activate();
            var parameters = new NavigationParameters
            {
                { ViewNavigationParameters.ModuleViewNames, module.ModuleViewNames },
                { ViewNavigationParameters.ImagePath, path }
            };
            _regionManager.RequestNavigate(RegionNames.MainWindowContent, ViewNames.EditorView, result =>
            {
                if (result.Error != null)
                    _bugReportService.ReportBug(result.Error);
            }, parameters);
        }
    }
}
