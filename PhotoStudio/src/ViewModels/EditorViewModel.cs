/*
 * Drives the editor page for the photo being edited. On navigation it reads the module view names
 * and the image path from the parameters, finds the active module, binds that module's routed
 * commands on the main window and navigates the three editor regions. Once the artboard navigation
 * succeeds, it opens the photo as a document and a view and builds undo and redo on the scene's
 * view model. Undo, redo, reset and export act on that document or view and then publish events
 * for the rest of the app. GoHome takes this setup apart and returns to the home view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Documents.Commands;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Constants;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Views;

namespace Telranix.SolneVo.PhotoStudio.Shell.ViewModels
{
    /// <summary>
    /// The editor: the active module's navigator, toolbar and artboard views in their regions, and
    /// the photo opened as a document of the module's designer service.
    /// </summary>
    public class EditorViewModel : BindableBase, INavigationAware
    {
        private readonly IReadOnlyList<IModuleDefinition> _modules;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDocumentService _documentService;
        private readonly IViewService _viewService;
        /// <summary>
        /// Held as the concrete CommandService because the constructor casts the injected
        /// ICommandService to it; any other implementation makes that cast throw.
        /// </summary>
        private readonly CommandService _commandService;
        private readonly IBugReportService _bugReportService;
        /// <summary>
        /// Every binding added to the main window is also kept here, so GoHome can remove exactly
        /// those.
        /// </summary>
        private readonly List<CommandBinding> _commandBindings = new List<CommandBinding>();
        private IModuleDefinition _module;
        /// <summary>
        /// Set only when the opened view is a SceneView; otherwise they stay null, and Undo and
        /// Redo do nothing but publish their events.
        /// </summary>
        private SceneCommand _undo;
        private SceneCommand _redo;

        public EditorViewModel(IEnumerable<IModuleDefinition> modules, IRegionManager regionManager, IEventAggregator eventAggregator,
            IDocumentService documentService, IViewService viewService, ICommandService commandService, IBugReportService bugReportService)
        {
            _bugReportService = bugReportService;
            _commandService = (CommandService)commandService;
            // Copied once, so the set of modules is fixed for this view model's lifetime.
            _modules = modules.ToList();
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _documentService = documentService;
            _viewService = viewService;
            UndoCommand = new DelegateCommand(Undo);
            RedoCommand = new DelegateCommand(Redo);
            ResetCommand = new DelegateCommand(Reset);
            ExportCommand = new DelegateCommand(Export);
            HomeCommand = new DelegateCommand(GoHome);
        }

        public DelegateCommand UndoCommand { get; }
        public DelegateCommand RedoCommand { get; }
        public DelegateCommand ResetCommand { get; }
        public DelegateCommand ExportCommand { get; }
        public DelegateCommand HomeCommand { get; }

        private IReadOnlyList<RoutedUICommand> _moduleCommands;

        /// <summary>
        /// The active module's commands, shown as the editor's command bar.
        /// </summary>
        public IReadOnlyList<RoutedUICommand> ModuleCommands
        {
            get => _moduleCommands;
            private set => SetProperty(ref _moduleCommands, value);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Both values come from the parameters HomeViewModel passes when it opens the editor.
            var names = navigationContext.Parameters.GetValue<ModuleViewNames>(ViewNavigationParameters.ModuleViewNames);
            var path = navigationContext.Parameters.GetValue<string>(ViewNavigationParameters.ImagePath);
            // HomeViewModel calls Activate on a module before navigating here; if no module is
            // active, First throws.
            _module = _modules.First(m => m.IsActive);
            BindModuleCommands();
            // The navigator and toolbar navigations are not checked; only the artboard's callback
            // decides whether the photo opens.
            _regionManager.RequestNavigate(RegionNames.EditViewImageNavigator, names.ImageNavigatorView);
            _regionManager.RequestNavigate(RegionNames.EditViewFeatureToolbar, names.ToolbarView);
            // The photo opens only after the artboard view is in its region, and only on a true
            // result; a false result without an error opens nothing.
            _regionManager.RequestNavigate(RegionNames.EditViewArtboard, names.ArtboardView, result =>
            {
                // A failed navigation, or a photo that fails to open, comes back here with its error.
                if (result.Error != null)
                    _bugReportService.ReportBug(result.Error);
                else if (result.Result == true)
                    OpenPhoto(path);
            });
        }

        /// <summary>
        /// The module's routed commands (zoom, before/after, rotate, flip...) reach the command
        /// targets its view registered with the command service.
        /// </summary>
        private void BindModuleCommands()
        {
            // The bindings go on the main window, so routed commands coming up from the focused
            // element are caught there.
            var window = Application.Current.MainWindow;
            foreach (var command in _module.AllCommands)
            {
                // Copied into a local so each lambda keeps its own command's name; the command
                // service finds its target by this name, not by the command object.
                string name = command.Name;
                var binding = new CommandBinding(command,
                    (s, e) => _commandService.Execute(name, e.Parameter),
                    (s, e) => e.CanExecute = _commandService.CanExecute(name, e.Parameter));
                window.CommandBindings.Add(binding);
                _commandBindings.Add(binding);
            }
            // Setting the list raises a property change, so the command bar rebuilds for this
            // module.
            ModuleCommands = _module.AllCommands.ToList();
        }

        private void OpenPhoto(string path)
        {
            // The document is registered with the document service before its default view exists;
            // OpenView then makes that view active, and Export later reads it.
            var document = _module.DesignerService.CreateDocumentWithFileName(path, false);
            _documentService.OpenDocument(document);
            var view = document.CreateDefaultView();
            _viewService.OpenView(view);
            if (view is SceneView sceneView)
            {
                // Built on the scene view's view model, so they act on this photo's scene; the
                // names are fully qualified because this class has UndoCommand and RedoCommand
                // properties.
                _undo = new Telranix.SolneVo.DesignSurface.Models.UndoCommand(sceneView.ViewModel);
                _redo = new Telranix.SolneVo.DesignSurface.Models.RedoCommand(sceneView.ViewModel);
            }
            // Published only after the view is open and active.
            _eventAggregator.GetEvent<NewPhotoOpenedEvent>().Publish();
        }

        /// <summary>
        /// Undo, redo and reset act on the open document; the module's panels then refresh on the
        /// main window's events.
        /// </summary>
        private void Undo()
        {
            // The undo runs before the event, so subscribers see the state after it; the event is
            // published even when nothing could be undone.
            if (_undo != null && _undo.CanExecute(null))
            {
                _undo.Execute(null);
            }
            _eventAggregator.GetEvent<MainWindowUndoButtonPressedEvent>().Publish();
        }

        private void Redo()
        {
            if (_redo != null && _redo.CanExecute(null))
            {
                _redo.Execute(null);
            }
            _eventAggregator.GetEvent<MainWindowRedoButtonPressedEvent>().Publish();
        }

        private void Reset()
        {
            // Only the active document is reset, and only when it is a PhotoStudioDocument that
            // can reset; the event is published either way.
            if (_documentService.ActiveDocument is PhotoStudioDocument document && document.CanReset)
            {
                document.Reset();
            }
            _eventAggregator.GetEvent<MainWindowResetButtonPressedEvent>().Publish();
        }

        /// <summary>
        /// Exports with the last settings; the module's view model stamps the watermark while the
        /// program is unlicensed.
        /// </summary>
        private void Export()
        {
            var viewModel = (_viewService.ActiveView as PhotoStudioView)?.ViewModel;
            // Nothing is exported when no PhotoStudioView is active or when QueryThumbnail returns
            // false.
            if (viewModel == null || !viewModel.ExportSettings.QueryThumbnail())
            {
                return;
            }
            // The export size is taken from the photo, as an export dialog would set it.
            viewModel.ExportSettings.SetImageSize();
            // Unsubscribing first keeps exactly one OnExported handler however many times Export
            // runs, so one export shows one message.
            viewModel.Exported -= OnExported;
            viewModel.Exported += OnExported;
            // The returned task is not awaited; completion is reported through Exported.
            viewModel.ExportWithLastSettingsAsync();
        }

        private void OnExported(object sender, ExportCompletedEventArgs e)
        {
            // A cancelled export shows nothing; otherwise a success shows the file name and a
            // failure the error message, both under the title Export.
            if (e.Cancelled)
            {
                return;
            }
            _eventAggregator.GetEvent<InformationDialogRequestedEvent>().Publish(new InformationDialogRequestedPayload
            {
                Severity = e.Error == null ? ContentDialogSeverity.Success : ContentDialogSeverity.Error,
                Title = "Export",
                Message = e.Error == null ? e.FileName : e.Error.Message
            });
        }

        private void GoHome()
        {
            // Removes only the bindings this view model added and then forgets them, so the next
            // module starts without the old commands.
            _commandBindings.ForEach(b => Application.Current.MainWindow.CommandBindings.Remove(b));
            _commandBindings.Clear();
            _undo?.Dispose();
            _redo?.Dispose();
            // Cleared so that Undo and Redo after leaving only publish their events.
            _undo = _redo = null;
            if (_viewService.ActiveView != null)
            {
                // Passing true also closes the photo's document; the view is deactivated before it
                // is removed.
                _viewService.CloseView(_viewService.ActiveView, true);
            }
            // The module is deactivated only after its view is closed, and _module is cleared so
            // the next OnNavigatedTo finds the newly active one.
            _module?.Deactivate();
            _module = null;
            _regionManager.RequestNavigate(RegionNames.MainWindowContent, ViewNames.HomeView);
        }

        /// <summary>
        /// One editor serves every photo: its regions keep each module's views, which are reused
        /// for the module's next photo instead of standing twice on the same artboard.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
