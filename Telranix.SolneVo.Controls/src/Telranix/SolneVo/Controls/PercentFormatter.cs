namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Formats a fraction as a percentage (0.5 shows as 50 %) and parses it back.
    /// </summary>
    public class PercentFormatter : NumberFormatter
    {
        public PercentFormatter()
            : base("%", 0.01)
        {
            DisplayedUnit = "%";
        }
    }
}
