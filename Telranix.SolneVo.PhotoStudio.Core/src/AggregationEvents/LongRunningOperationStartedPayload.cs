using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Payload of the event notifying that a long running operation has started
/// </summary>
public class LongRunningOperationStartedPayload
{
    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    /// <value>
    /// The message.
    /// </value>
    public string Message
    {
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
        // Unlike the progress payload, this defaults to true, so a new operation shows as
        // indeterminate unless the sender sets false.
        get;
        set;
    } = true;


    /// <summary>
    /// Gets or sets whether this operation is AI based (deep learning model)
    /// </summary>
    public bool IsAiOperation
    {
        // No initializer, so this stays false unless the sender sets it.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the sender has the ability to cancel the task
    /// </summary>
    /// <value>
    ///   <c>true</c> if cancel; otherwise, <c>false</c>.
    /// </value>
    public bool Cancellable
    {
        // Defaults to false, so the sender must opt in. The progress payload calls the same idea
        // Cancel.
        get;
        set;
    }
}
