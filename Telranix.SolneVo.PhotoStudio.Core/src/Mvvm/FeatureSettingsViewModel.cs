/*
 * Base for a settings panel tied to one kind of editor view. While loaded, it listens for
 * active-view changes. Whenever the active view is a TFeatureView whose document settings are
 * TFeatureSettings, it passes those settings to the subclass. Loading also refreshes at once, and
 * unloading stops listening.
 */
using System.Windows;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Views;

namespace Telranix.SolneVo.PhotoStudio.Core.Mvvm
{
    public abstract class FeatureSettingsViewModel<TFeatureView, TFeatureSettings> : LoadedUnloadedViewModel
        where TFeatureView : PhotoStudioView
        where TFeatureSettings : RenderSettings
    {
        private readonly IViewService _viewService;
        protected FeatureSettingsViewModel(IViewService viewService)
        {
            _viewService = viewService;
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            _viewService.ActiveViewChanged += OnActiveViewChanged;
            UpdateSettingsFromCurrent();
        }

        protected override void ViewUnloaded()
        {
            base.ViewUnloaded();
            // Unsubscribing stops an unloaded panel from reacting to view changes and from staying
            // reachable through the service's event.
            _viewService.ActiveViewChanged -= OnActiveViewChanged;
        }

        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            UpdateSettingsFromCurrent();
        }

        private void UpdateSettingsFromCurrent()
        {
            // Any other view, or settings of another type, leaves the panel's current values
            // unchanged.
            if (_viewService.ActiveView is TFeatureView photoEditorView && (photoEditorView.ViewModel.Document.Settings is TFeatureSettings featureSettings))
            {
                UpdateSettings(featureSettings);
            }
        }

        protected abstract void UpdateSettings(TFeatureSettings featureSettings);

        protected Visibility GetResetButtonVisibility(CorrectionSettings settings)
        {
            // Null settings count as not resettable, so the button stays collapsed.
            return settings != null && settings.CanReset ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
