/*
 * Presents the active document's sky settings as bindable properties, showing fractional values as
 * percentages and ignoring writes while no document is active. Listeners for the five exposed
 * names are added after the base initializes and removed before it uninitializes.
 */
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using System.ComponentModel;

namespace Licensing;

internal class SkySettingsViewModel : SkyReplacementViewModelBase
{
    public SkySettingsViewModel(IViewService viewService)
        : base(viewService)
    {
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The cast expects Sky to raise property change notifications, and the names match this
        // class's properties one for one.
        AddPropertyListeners((INotifyPropertyChanged)Settings.Sky, null, new[] { "Exposure", "Temperature", "Scale", "Flip", "ForegroundAdaptation" });
    }

    protected override void OnUninitialized()
    {
        RemoveAllPropertyListeners(false);
        base.OnUninitialized();
    }

    public double Temperature
    {
        // Stored as a fraction, shown as a percentage: a stored 0.25 reads as 25, and writing 25
        // stores 0.25.
        get => (Settings?.Sky.Temperature ?? 0.0) * 100.0;
        set
        {
            var settings = Settings;
            if (settings != null)
                settings.Sky.Temperature = value * 0.01;
        }
    }

    public double Exposure
    {
        get => Settings?.Sky.Exposure ?? 0.0;
        set
        {
            var settings = Settings;
            if (settings != null)
                settings.Sky.Exposure = value;
        }
    }

    public double ForegroundAdaptation
    {
        get => (Settings?.Sky.ForegroundAdaptation ?? 0.0) * 100.0;
        set
        {
            var settings = Settings;
            if (settings != null)
                settings.Sky.ForegroundAdaptation = value * 0.01;
        }
    }

    public double Scale
    {
        // With no active document this reads 100, the unscaled value, while the other percentages
        // fall back to 0.
        get => (Settings?.Sky.Scale ?? 1.0) * 100.0;
        set
        {
            var settings = Settings;
            if (settings != null)
                settings.Sky.Scale = value * 0.01;
        }
    }

    public bool Flip
    {
        get => Settings?.Sky.Flip ?? false;
        set
        {
            var settings = Settings;
            if (settings != null)
                settings.Sky.Flip = value;
        }
    }
}
