using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Payload of the event notifying progress of a long running operation
/// </summary>
public class LongRunningOperationProgressPayload
{
    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    /// <value>
    /// The message.
    /// </value>
    public string Message
    {
        // Defaults to an empty string rather than null, so a subscriber gets empty text when the
        // sender sets no message.
        get;
        set;
    } = string.Empty;


    /// <summary>
    /// Gets or sets a value indicating whether this instance is indeterminate.
    /// </summary>
    /// <value>
    ///   <c>True</c> if this instance is indeterminate; otherwise, <c>false</c>.
    /// </value>
    public bool IsIndeterminate
    {
        get;
        set;
    } = false;

    /// <summary>
    /// Gets or sets the progress percentage.
    /// </summary>
    /// <value>
    /// The progress percentage.
    /// </value>
    public int ProgressPercentage
    {
        // Starts at 0, and nothing here clamps it, so a sender may pass any int, including values
        // outside 0 to 100.
        get;
        set;
    } = 0;

    /// <summary>
    /// Gets or sets a value indicating whether the sender has the ability to cancel the task
    /// </summary>
    /// <value>
    ///   <c>true</c> if cancel; otherwise, <c>false</c>.
    /// </value>
    public bool Cancel
    {
        // Defaults to false, so an update reports no cancel ability unless the sender sets it.
        get;
        set;
    } = false;
}
