using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Object detection progress event args.
/// </summary>
public class ObjectDetectionProgressEventArgs : EventArgs
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="progress">Progress.</param>
    /// <param name="progressPercentage">Progress percentage.</param>
    /// <param name="time">Time.</param>
    public ObjectDetectionProgressEventArgs(ObjectDetectionProgress progress, int progressPercentage
                                          , TimeSpan time)
    {
        // Progress names the detection stage while ProgressPercentage carries the numeric share;
        // this constructor applies no range check, so values outside 0 to 100 pass through
        // unchanged.
        Progress = progress;
        ProgressPercentage = progressPercentage;
        // Time is stored as passed, with no conversion or validation.
        Time = time;
    }

    /// <summary>
    /// Progress.
    /// </summary>
    public ObjectDetectionProgress Progress { get; }
    /// <summary>
    /// Progress percentage.
    /// </summary>
    public int ProgressPercentage { get; }
    /// <summary>
    /// Time.
    /// </summary>
    public TimeSpan Time { get; }
}
