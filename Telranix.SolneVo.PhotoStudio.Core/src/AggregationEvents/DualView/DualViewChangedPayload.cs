using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;

/// <summary>
/// When dual view event is changing properties.
/// </summary>
public class DualViewChangedPayload
{
    #region Public properties

    /// <summary>
    /// The display mode of comparison view.
    /// </summary>
    public BeforeAfterDisplayMode Mode { get; init; }

    /// <summary>
    /// If dual view enabled.
    /// </summary>
    public bool? IsEnabled { get; init; }

    #endregion
}
