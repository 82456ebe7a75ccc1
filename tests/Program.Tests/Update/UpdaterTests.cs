/*
 * Starts the built Update.dll under dotnet with the given arguments, requires exit code 0 and
 * compares its trimmed standard output. An unknown or missing update mode ends as Any, a bare
 * module list is installed, and no arguments print nothing.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests.Update
{
    // Runs the built Update program; the InstallerCom stand-in prints what it was asked to do.
    public class UpdaterTests
    {
        private static string Run(params string[] args)
        {
            // Redirecting output requires UseShellExecute to be false.
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "Update.dll"));
            foreach (var arg in args)
                info.ArgumentList.Add(arg);
            using var process = Process.Start(info);
            // Reading all output before WaitForExit keeps a full output pipe from blocking the
            // child process.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            // Trim drops the trailing newline the program writes.
            return output.Trim();
        }

        [Theory]
        [InlineData("Restart", "InstallerCom: update Restart")]
        [InlineData("Bogus", "InstallerCom: update Any")]
        public void UpdateHandsTheModeOn(string mode, string expected) => Assert.Equal(expected, Run("--update", mode));

        [Fact]
        public void UpdateWithoutModeUsesTheDefault() => Assert.Equal("InstallerCom: update Any", Run("--update"));

        /// <summary>
        /// The second argument, Restart, does not show in the printed install line.
        /// </summary>
        [Fact]
        public void ModuleListIsInstalled() => Assert.Equal("InstallerCom: install modules Erase,Edit", Run("Erase,Edit", "Restart"));

        [Fact]
        public void NoArgumentsDoesNothing() => Assert.Equal(string.Empty, Run());
    }
}
