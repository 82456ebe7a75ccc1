using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    /// <summary>
    /// Debug trace of the calls into the view models' public members.
    /// </summary>
    internal static class Trace
    {
        [Conditional("DEBUG")]
        public static void PublicMember([CallerFilePath] string file = null, [CallerMemberName] string member = null)
        {
            Debug.WriteLine(System.IO.Path.GetFileNameWithoutExtension(file) + "." + member);
        }
    }
}
