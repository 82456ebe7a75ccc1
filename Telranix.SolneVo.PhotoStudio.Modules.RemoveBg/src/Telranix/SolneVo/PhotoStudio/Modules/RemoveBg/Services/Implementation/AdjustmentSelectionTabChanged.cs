/*
 * Prism event that tells subscribers whether the adjustment selection tab is now selected.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class AdjustmentSelectionTabChanged : PubSubEvent<AdjustmentSelectionTabChangedPayload> { }

public class AdjustmentSelectionTabChangedPayload
{
    public bool IsAdjustmentSelectionTabSelected { get; set; }
}
