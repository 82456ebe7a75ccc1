using System.Collections.Generic;

namespace Telranix.SolneVo.PhotoStudio.Core.Services.Dialogs
{
    /// <summary>
    /// Keeps the names of the dialogs registered as single instance
    /// </summary>
    internal static class SingleInstanceDialogs
    {
        private static readonly HashSet<string> _names = new HashSet<string>();

        /// <summary>
        /// Adding a name that is already present has no effect. The set is static and
        /// unsynchronized, so registration is expected to finish before lookups.
        /// </summary>
        public static void Add(string name)
        {
            _names.Add(name);
        }

        public static bool Contains(string name)
        {
            return _names.Contains(name);
        }
    }
}
