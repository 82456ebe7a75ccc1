namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Adds an opacity setting on top of the alpha composite.
/// </summary>
public class AlphaBlendBitmap : AlphaCompBitmap
{
    private bool _flag;

    /// <summary>
    /// 1.0 means full opacity.
    /// </summary>
    public double Opacity { get; set; } = 1.0;

    protected AlphaBlendBitmap()
    {
    }
}
