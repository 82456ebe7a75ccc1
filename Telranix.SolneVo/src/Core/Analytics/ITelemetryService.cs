/*
 * Contract for reporting category/action telemetry events, with a switchable enabled flag.
 */
namespace Telranix.SolneVo.Core.Analytics
{
    public interface ITelemetryService
    {
        bool IsEnabled { get; set; }
        bool ReportEvent(string category, string action, string label = null, int? value = null);
    }
}
