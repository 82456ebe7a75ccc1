/*
 * Content dialog severity levels, numbered 0 to 5 and ending with None.
 */
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public enum ContentDialogSeverity
    {
        Informational = 0,
        Success = 1,
        Warning = 2,
        Error = 3,
        Neutral = 4,
        None = 5
    }
}
