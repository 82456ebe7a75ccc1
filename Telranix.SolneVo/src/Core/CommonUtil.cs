/*
 * Converts between enum values and their member names, using the type argument as the enum type.
 */
using System;

namespace Telranix.SolneVo.Core;
    #region Class CommonUtil

    public static class CommonUtil
    {
        /// <summary>
        /// Returns null when the value matches no named member of T.
        /// </summary>
        public static string EnumToString<T>(Enum value) => Enum.GetName(typeof(T), value);

        /// <summary>
        /// Matching ignores case, and a name that matches no member of T throws.
        /// </summary>
        public static T EnumFromString<T>(string s) => (T)Enum.Parse(typeof(T), s, true);
    }

    #endregion
