/*
 * Backs a filter panel by forwarding to the active edit view's model and its filter settings, both
 * reached through the base class's ActiveViewModel and Settings. Construction subscribes to
 * active-view changes and to the main window's reset, undo and redo events, each of which
 * re-raises FiltersResetButtonVisibility so the reset button follows Settings.Filter.CanReset.
 * OnInitialized adds property listeners and OnUninitialized cancels thumbnail work and removes
 * them, so the two calls pair up. After every render the filter thumbnails are invalidated at a
 * long edge of 160, and an upgrade command opens a checkout link.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Services;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Filters;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;
using Telranix.SolneVo.UserManagement;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections;
using System.Windows;

namespace EditViewModels
{
    internal class LutFilterViewModel : RenderingViewModelBase
    {
        /// <summary>
        /// Size handed to InvalidateFilterThumbnails after each render: the long edge is 160.
        /// </summary>
        public static ImageLength ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 160d, true);

        private readonly IUserManagementService _userManagementService;
        private readonly IInstallationInstallerConfigService _installerConfigService;

        /// <summary>
        /// These subscriptions are made once per instance, separately from the listeners added in
        /// OnInitialized.
        /// </summary>
        public LutFilterViewModel(IViewService viewService, IEventAggregator eventAggregator, IUserManagementService userManagementService, IInstallationInstallerConfigService installerConfigService)
            : base(viewService)
        {
            _userManagementService = userManagementService;
            _installerConfigService = installerConfigService;

            viewService.ActiveViewChanged += ViewService_ActiveViewChanged;
            eventAggregator.GetEvent<MainWindowResetButtonPressedEvent>().Subscribe(MainWindow_ResetButtonPressed);
            eventAggregator.GetEvent<MainWindowUndoButtonPressedEvent>().Subscribe(MainWindow_UndoButtonPressed);
            eventAggregator.GetEvent<MainWindowRedoButtonPressedEvent>().Subscribe(MainWindow_RedoButtonPressed);
        }

        #region ToolbarViewModel

        /// <summary>
        /// True when the reported OS version is 6.3 or higher; for example 10.0 passes and 6.1 does
        /// not.
        /// </summary>
        public bool IsAutoCorrectionSupported => Environment.OSVersion.Version >= new Version(6, 3);

        public TeachingTipPlacementMode GetTeachingTipPlacementMode() => TeachingTipPlacementMode.RightBottom;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Listens to LutId on the filter settings and to three properties on the active view
            // model; RemoveAllPropertyListeners in OnUninitialized undoes these.
            AddPropertyListeners(Settings.Filter, nameof(Settings.Filter), "LutId");
            AddPropertyListeners(ActiveViewModel, "", "UseExposureFusion");
            AddPropertyListeners(ActiveViewModel, "", nameof(ActiveViewModel.IsAutoCorrection));
            AddPropertyListeners(ActiveViewModel, "", nameof(ActiveViewModel.InDevMode));
        }

        protected override void OnUninitialized()
        {
            // Pending thumbnail work is cancelled before the listeners are dropped and the base
            // class tears down.
            ActiveViewModel.CancelFilterThumbnails();
            RemoveAllPropertyListeners(false);
            base.OnUninitialized();
        }
        protected override void OnRenderCompleted()
        {
            // Each finished render marks the active view model's filter thumbnails stale at
            // ThumbnailSize.
            ActiveViewModel.InvalidateFilterThumbnails(ThumbnailSize);
        }

        public bool? IsAutoCorrection
        {
            // Reads false, not null, when there is no active view model; otherwise the nullable
            // value passes through as is.
            get => ActiveViewModel != null ? ActiveViewModel.IsAutoCorrection : false;
            set
            {
                if (ActiveViewModel != null)
                {
                    ActiveViewModel.IsAutoCorrection = value;
                }
                // Raised even with no active view model, so a binding re-reads the property and
                // gets false.
                OnPropertyChanged(nameof(IsAutoCorrection));
            }
        }

        /// <summary>
        /// False when there is no active view model.
        /// </summary>
        public bool InDevMode => ActiveViewModel?.InDevMode ?? false;

        public bool UseExposureFusion
        {
            get => ActiveViewModel?.UseExposureFusion ?? false;
            set
            {
                if (ActiveViewModel != null)
                {
                    ActiveViewModel.UseExposureFusion = value;
                }
                // Raised whether or not a view model took the value, as with IsAutoCorrection.
                OnPropertyChanged(nameof(UseExposureFusion));
            }
        }

        #region In App Purchase

        private DelegateCommand _inAppPurchaseCommand;
        public DelegateCommand GetUpgradeCommand()
        {
            // Created on the first call and reused after, so every caller gets the same command.
            return _inAppPurchaseCommand ?? (_inAppPurchaseCommand = new DelegateCommand(OnActivatePremiumAll));
        }

        private void OnActivatePremiumAll()
        {
            // Both usage figures go into the checkout link along with the fixed "upgrade" key
            // before the link is opened.
            var daysSinceInstallation = _installerConfigService.DaysSinceInstallation;
            var launchesCount = CoreSettings.Default.LaunchesCount;

            UrlHelper.OpenUrl(_userManagementService.CheckoutLink("upgrade", daysSinceInstallation, launchesCount));
        }

        #endregion

        #endregion

        #region FilterView

        private void ViewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            OnPropertyChanged(nameof(FiltersResetButtonVisibility));
            // Each new active view starts with the filter section expanded.
            FiltersIsExpanded = true;
        }

        private void MainWindow_ResetButtonPressed()
        {
            // Reset, undo and redo each re-raise the visibility so the binding re-reads CanReset.
            OnPropertyChanged(nameof(FiltersResetButtonVisibility));
        }

        private void MainWindow_UndoButtonPressed()
        {
            OnPropertyChanged(nameof(FiltersResetButtonVisibility));
        }

        private void MainWindow_RedoButtonPressed()
        {
            OnPropertyChanged(nameof(FiltersResetButtonVisibility));
        }

        public Visibility FiltersResetButtonVisibility
        {
            get
            {
                var canReset = Settings?.Filter?.CanReset;
                // A null Settings, a null Filter or a false CanReset all give Collapsed; only true
                // shows the button.
                return canReset.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Starts expanded and is set back to true on every active-view change.
        /// </summary>
        private bool _filtersIsExpanded = true;
        public bool FiltersIsExpanded
        {
            get => _filtersIsExpanded;
            set => SetProperty(ref _filtersIsExpanded, value);
        }

        public string FilterLutId
        {
            // Null when there is no document settings or filter.
            get => Settings?.Filter?.LutId;
            set
            {
                if (Settings != null)
                {
                    Settings.Filter.LutId = value;
                }
                // Only the reset button's visibility is notified here; no change notification for
                // FilterLutId itself is raised.
                OnPropertyChanged(nameof(FiltersResetButtonVisibility));
            }
        }

        public IEnumerable Filters => LutDataSource.Filters;

        private DelegateCommand _resetFiltersCommand;
        public DelegateCommand ResetFiltersCommand => _resetFiltersCommand ?? (_resetFiltersCommand = new DelegateCommand(ExecuteResetFiltersCommand));
        /// <summary>
        /// Requires an active document, since Settings and its Filter are used without null checks.
        /// </summary>
        private void ExecuteResetFiltersCommand()
        {
            Settings.Filter.Reset();
            OnPropertyChanged(nameof(FiltersResetButtonVisibility));
        }

        #endregion
    }
}
