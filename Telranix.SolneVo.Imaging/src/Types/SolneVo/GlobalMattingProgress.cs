namespace SolneVo.Imaging
{
    /// <summary>
    /// Stages reported by the global matting implementations.
    /// </summary>
    public enum GlobalMattingProgress
    {
        Initialization,
        Computation,
        ComputeGaussianMixtures,
        RefinementByGmmIterations,
        FlowAndBackgroundExtension,
        RefinementByCompositeField,
        ConvertLinearAlpha8BitTo16Bit
    }
}
