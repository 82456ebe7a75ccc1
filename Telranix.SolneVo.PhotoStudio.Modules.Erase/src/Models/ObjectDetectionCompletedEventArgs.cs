using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Object detection completed event args.
/// </summary>
public class ObjectDetectionCompletedEventArgs : AsyncCompletedEventArgs
{
    /// <summary>
    /// Result object.
    /// </summary>
    public List<ObjectInfo> Result
    {
        get
        {
            // Throws the stored exception wrapped as TargetInvocationException, or
            // InvalidOperationException when the run was cancelled, so a failed or cancelled
            // detection never hands out a partial list.
            RaiseExceptionIfNecessary();
            return _result;
        }
    }
    private readonly List<ObjectInfo> _result;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="result">Result.</param>
    /// <param name="exception">Exception.</param>
    /// <param name="cancelled">Cancelled.</param>
    /// <param name="userToken">User token.</param>
    public ObjectDetectionCompletedEventArgs(List<ObjectInfo> result, Exception exception, bool cancelled
                                            , object userToken)
        : base(exception, cancelled, userToken)
    {
        // Stored as given, null included; callers reach it only through Result, which checks error
        // and cancellation first.
        _result = result;
    }
}
