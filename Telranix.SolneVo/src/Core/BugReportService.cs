/*
 * Declares a bug-reporting contract with product name, enabled and debug switches, and the
 * severity levels that ShowError takes.
 */
using System;
namespace Telranix.SolneVo.Core
{
    /// <summary>
    /// Values are implicit from 0 to 4, so Informational is 0 and the default; Error shares
    /// Critical's value 3, so the two compare equal.
    /// </summary>
    public enum BugReportServiceSeverity
    {
        Informational,
        Success,
        Caution,
        Critical,
        Unspecified,
        /// <summary>
        /// The name modules report errors under; the same level as Critical.
        /// </summary>
        Error = Critical
    }
    public interface IBugReportService
    {
        string ProductName { get; }
        bool IsEnabled { get; set; }
        bool IsDebug { get; set; }
        void ReportBug(Exception error, bool quiet = false, string message = null);
        void ReportWarning(Exception error, string message = null);
        void ShowError(string message, Exception exception, BugReportServiceSeverity severity);
    }
}
