namespace Telranix.SolneVo.Imaging.Memory;

/// <summary>
/// Messages of the memory helpers.
/// </summary>
internal static class Resource
{
    internal const string STRING_OUT_OF_RANGE_ERROR_GREATER_THAN_ZERO = "The value must be greater than zero.";
}
