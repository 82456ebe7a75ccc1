using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event payload indicating whether the notification area needs to be shown or hidden.
/// </summary>
public class NotificationVisibilityChangedPayload
{
    #region Public properties

    /// <summary>
    /// Gets or sets if notification area needs to be showed.
    /// </summary>
    public bool IsVisible
    {
        // No initializer, so a payload built without setting this asks for the notification area
        // to be hidden.
        get;
        set;
    }

    #endregion
}
