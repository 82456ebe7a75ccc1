namespace Telranix.SolneVo.Controls;

/// <summary>
/// List of NumberFormatters available for use by XAML code.
/// </summary>
public static class NumberFormatters
{
    /// <summary>
    /// Default number formatter.
    /// </summary>
    public static DecimalFormatter Default
    {
        get => new(NumberFormatterEnum.Default);
    }

    /// <summary>
    /// Formatter for integer values.
    /// </summary>
    public static DecimalFormatter Int
    {
        get => new(NumberFormatterEnum.Int);
    }

    /// <summary>
    /// Percent number formatter.
    /// </summary>
    public static PercentFormatter Percent
    {
        get => new();
    }

    /// <summary>
    /// Formatter for exposure attribute.
    /// </summary>
    public static NumberFormatter Exposure
    {
        get { return new NumberFormatter(NumberFormatterEnum.Exposure); }
    }

    /// <summary>
    /// Formatter for font size attribute.
    /// </summary>
    public static NumberFormatter FontSize
    {
        get { return new NumberFormatter(NumberFormatterEnum.FontSize); }
    }

    /// <summary>
    /// Formatter for length attribute.
    /// </summary>
    public static NumberFormatter Length
    {
        get { return new NumberFormatter(NumberFormatterEnum.Length); }
    }

    /// <summary>
    /// Formatter for alpha attribute.
    /// </summary>
    public static NumberFormatter Alpha
    {
        get { return new NumberFormatter(NumberFormatterEnum.Alpha); }
    }

    /// <summary>
    /// Formatter for angle attribute.
    /// </summary>
    public static NumberFormatter Angle
    {
        get { return new NumberFormatter(NumberFormatterEnum.Angle); }
    }

    /// <summary>
    /// Formatter for resolution attribute, in pixel per inches.
    /// </summary>
    public static NumberFormatter ResolutionPpi
    {
        get { return new NumberFormatter(NumberFormatterEnum.ResolutionPpi); }
    }

    /// <summary>
    /// Formatter for resolution attribute, in pixel per centimeters.
    /// </summary>
    public static NumberFormatter ResolutionPpc
    {
        get { return new NumberFormatter(NumberFormatterEnum.ResolutionPpc); }
    }
}
