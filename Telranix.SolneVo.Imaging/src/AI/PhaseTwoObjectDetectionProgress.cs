namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// Steps of the second detection phase. The values are the percentages the erase module's
    /// ObjectDetectionProgress gives the same steps, so one casts to the other.
    /// </summary>
    public enum PhaseTwoObjectDetectionProgress
    {
        PhaseTwoLoaded = 54,
        PhaseTwoExecuting = 55,
        PhaseTwoExecuted = 96,
        PhaseTwoInterpolated = 99
    }

    /// <summary>
    /// Progress of the second phase: step of stepCount within status. A non-zero return asks the
    /// detection to stop.
    /// </summary>
    public delegate int PhaseTwoObjectDetectionProgressDelegate(PhaseTwoObjectDetectionProgress status, int step, int stepCount);
}
