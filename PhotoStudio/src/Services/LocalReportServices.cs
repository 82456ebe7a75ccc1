// Local stand-in for the outside telemetry, bug-report and account services: reports go to
// reports.log in the shared data folder; the account's checkout address points at this machine.
using System;
using System.IO;
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Analytics;
using Telranix.SolneVo.UserManagement;

namespace Telranix.SolneVo.PhotoStudio.Shell.Services
{
    internal static class LocalLog
    {
        /// <summary>
        /// Reports are written to reports.log in the shared directory, one line each, with a
        /// round-trip ("O") local timestamp.
        /// </summary>
        public static string FilePath => Path.Combine(DirectoryHelper.SharedDirectory, "reports.log");

        public static void Write(string kind, string text)
        {
            // Only an IOException is swallowed, so a failed write never breaks the caller. Other
            // exceptions, such as UnauthorizedAccessException, still propagate.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, $"{DateTime.Now:O} {kind}: {text}{Environment.NewLine}");
            }
            catch (IOException)
            {
            }
        }
    }

    public class TelemetryService : ITelemetryService
    {
        /// <summary>
        /// IsEnabled defaults to false, so ReportEvent returns false and writes nothing until it is
        /// switched on.
        /// </summary>
        public bool IsEnabled { get; set; }

        public bool ReportEvent(string category, string action, string label = null, int? value = null)
        {
            if (!IsEnabled)
            {
                return false;
            }
            // A null label or value leaves an empty field between the slashes: "Edit/Save//".
            LocalLog.Write("event", $"{category}/{action}/{label}/{value}");
            return true;
        }
    }

    public class BugReportService : IBugReportService
    {
        public string ProductName => "PhotoStudio";

        /// <summary>
        /// Bug reporting is enabled by default, unlike telemetry.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public bool IsDebug { get; set; }

        public void ReportBug(Exception error, bool quiet = false, string message = null)
        {
            if (IsEnabled)
            {
                LocalLog.Write("bug", $"{message} {error}");
            }
            // IsEnabled controls only the log entry; the message box depends only on quiet. When
            // message is null, the box shows error.Message.
            if (!quiet)
            {
                MessageBox.Show(message ?? error.Message, ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Warnings are only logged, never shown to the user.
        /// </summary>
        public void ReportWarning(Exception error, string message = null)
        {
            if (IsEnabled)
            {
                LocalLog.Write("warning", $"{message} {error}");
            }
        }

        public void ShowError(string message, Exception exception, BugReportServiceSeverity severity)
        {
            // ShowError logs whatever IsEnabled says. Only Critical severity gets the error icon;
            // every other severity gets the warning icon.
            LocalLog.Write(severity.ToString(), $"{message} {exception}");
            MessageBox.Show(message, ProductName, MessageBoxButton.OK,
                severity == BugReportServiceSeverity.Critical ? MessageBoxImage.Error : MessageBoxImage.Warning);
        }
    }

    public class UserManagementService : IUserManagementService
    {
        /// <summary>
        /// The store's checkout is not part of this repository: the address points at this machine.
        /// </summary>
        public string CheckoutLink(string origin, int? daysSinceInstallation, int launchesCount)
        {
            // Only origin is escaped. A null daysSinceInstallation leaves "days=" empty.
            return $"https://localhost/checkout?origin={Uri.EscapeDataString(origin)}&days={daysSinceInstallation}&launches={launchesCount}";
        }
    }
}
