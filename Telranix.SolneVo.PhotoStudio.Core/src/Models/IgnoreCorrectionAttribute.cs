using System;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    /// <summary>
    /// Marks a property of a CorrectionSettings whose changes are not relayed as correction changes
    /// (see CorrectionSettings.IsIgnored).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreCorrectionAttribute : Attribute
    {
    }
}
