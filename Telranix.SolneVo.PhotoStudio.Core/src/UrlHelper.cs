using System.Diagnostics;

namespace Telranix.SolneVo.PhotoStudio.Core;

/// <summary>
/// Opens a link through the shell's default handler.
/// </summary>
public static class UrlHelper
{
    /// <summary>
    /// Method to open URL (internet address or web server file path with parameters)
    /// In case of internet address, the browser parameters does not work
    /// In case of web server file path, please consider calling script. No browser parameters are appended.
    /// </summary>
    /// <param name="url"></param>
    /// <returns>Result code</returns>
    public static OpenUrlResult OpenUrl(string url)
    {
        var processStartInfo = new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        };

        // With UseShellExecute the OS picks the browser or handler; exceptions from Process.Start
        // reach the caller.
        Process.Start(processStartInfo);
        // Success is returned whenever Start does not throw.
        return OpenUrlResult.Success;
    }
}
