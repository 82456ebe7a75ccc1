/*
 * Turns a path relative to this assembly into an absolute WPF pack URI; Create and Get are the
 * same call under other names.
 */
using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Builds absolute pack URIs to resources of this assembly.
    /// </summary>
    internal static class PackUriBuilder
    {
        private static readonly string AssemblyName = typeof(PackUriBuilder).Assembly.GetName().Name;

        public static Uri MakePackUri(string relativeFile)
        {
            // Leading slashes are trimmed, so "/Themes/Generic.xaml" and "Themes/Generic.xaml"
            // give the same URI.
            return new Uri("pack://application:,,,/" + AssemblyName + ";component/" + relativeFile.TrimStart('/'), UriKind.Absolute);
        }

        public static Uri Create(string relativeFile)
        {
            return MakePackUri(relativeFile);
        }

        public static Uri Get(string relativeFile)
        {
            return MakePackUri(relativeFile);
        }
    }
}
