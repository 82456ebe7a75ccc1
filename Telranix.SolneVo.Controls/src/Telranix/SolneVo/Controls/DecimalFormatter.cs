namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Formats and parses plain decimal numbers; the Int preset shows no fraction digits.
    /// </summary>
    public class DecimalFormatter : NumberFormatter
    {
        public DecimalFormatter()
        {
        }

        public DecimalFormatter(NumberFormatterEnum format)
            : base(format)
        {
            if (format == NumberFormatterEnum.Int)
            {
                FractionDigits = 0;
            }
        }
    }
}
