/*
 * Builds file dialog filter strings of the form 'Name (*.a, *.b)|*.a;*.b' from a map of type names
 * to wildcard extensions. Entries are sorted by name, and '*.exif' is left out everywhere. The
 * open-dialog form puts a combined entry of all extensions first and can append an all-files
 * entry. Two of the forms also build a case-insensitive regex that matches a name ending in one of
 * the collected extensions. GetCommonImageFileFilter fills the map from format flags and passes it
 * to the open-dialog form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Telranix.SolneVo.Imaging.Properties;

namespace Telranix.SolneVo.Imaging.Helpers
{
    public static class FilterHelper
    {
        /// <summary>
        /// Generates the filter for a save file dialog out of a map containing file types as keys and their extensions as values (see GenerateFileFilter).
        /// Additionally the regex, which can be used to get the extension, is returned.
        /// </summary>
        /// <param name="fileTypeToExtensionsMap">Map containing the file types as keys and the extensions. The Extension has to have the form '*.bmp'.</param>
        /// <param name="titleType">The type title of the filter.</param>
        /// <param name="allFiles">Is a filter for all files (*.*) added?</param>
        /// <param name="fileExtensionRegex">The resulting regex expression used for extracting the extension of a file.</param>
        /// <returns>Returns the file filter string for the file dialog even with regex expression.</returns>
        public static string GenerateFileFilter(Dictionary<string, HashSet<string>> fileTypeToExtensionsMap,
                                                string titleType, bool allFiles, out Regex fileExtensionRegex)
        {
            HashSet<string> allExtensions = new HashSet<string>();

            StringBuilder fileExtensionBuilder = new StringBuilder();

            // Entries are sorted by key with the default string comparison, so the output does not
            // depend on the dictionary's order.
            foreach (var pair in from pair in fileTypeToExtensionsMap
                                 orderby pair.Key
                                 select pair)
            {
                // Each entry begins with '|' because the combined title entry is prepended to all
                // of them later.
                fileExtensionBuilder.Append("|");
                fileExtensionBuilder.Append(pair.Key);
                fileExtensionBuilder.Append(" (");

                // '*.exif' is dropped before display, so it appears neither in the entry, nor in
                // the combined list, nor in the regex.
                string[] extensions = pair.Value.Where(value => value != "*.exif").ToArray();
                fileExtensionBuilder.Append(string.Join(", ", extensions));
                fileExtensionBuilder.Append(")|");
                fileExtensionBuilder.Append(string.Join(";", extensions));

                // The hash set merges extensions that are shared by several types, so each
                // extension appears once in the combined entry and in the regex.
                allExtensions.UnionWith(extensions);
            }

            if (allFiles)
            {
                fileExtensionBuilder.Append("|");
                // The pattern *.* lets the dialog show every file; the label comes from the
                // resource table.
                fileExtensionBuilder.Append(StringTable.AllFiles + " (*.*)|*.*");
            }

            StringBuilder filterBuilder = new StringBuilder();
            // The combined list follows the hash set's enumeration order, not the sorted order of
            // the entries.
            string[] formatedExtensions = allExtensions.Where(value => value != "*.exif").ToArray();
            filterBuilder.Append(titleType + "|");
            filterBuilder.Append(string.Join(";", formatedExtensions));

            // TrimStart removes every leading '*' and '.', so '*.jpeg' becomes 'jpeg' for the
            // alternation.
            string[] allNonFormatedExtension = allExtensions.Select(value => value.TrimStart(new[] { '*', '.' })).ToArray();
            // [^\s]+ needs at least one non-blank character before the dot, and $ anchors at the
            // end. For 'my photo.JPG' the match is 'photo.JPG', and group 3 holds the bare
            // extension 'JPG'. With no extensions the alternation is empty, and the pattern
            // matches any non-blank text that ends in a dot.
            string regexPattern = @"([^\s]+(\.(?i)(" + string.Join("|", allNonFormatedExtension) + "))$)";
            fileExtensionRegex = new Regex(regexPattern, RegexOptions.IgnoreCase);

            // For example, title 'All formats' with a single entry 'PNG files' of {'*.png'} gives
            // 'All formats|*.png|PNG files (*.png)|*.png'.
            filterBuilder.Append(fileExtensionBuilder);

            return filterBuilder.ToString();
        }

        /// <summary>
        /// Produces the same entries as GenerateFileFilter but with no combined entry and no
        /// all-files entry. The '|' is written only between entries, so the string does not begin
        /// with a separator.
        /// </summary>
        public static string GenerateSaveFileFilter(Dictionary<string, HashSet<string>> fileTypeToExtensionsMap, out Regex fileExtensionRegex)
        {
            HashSet<string> allExtensions = new HashSet<string>();

            StringBuilder fileExtensionBuilder = new StringBuilder();

            foreach (var pair in from pair in fileTypeToExtensionsMap
                                 orderby pair.Key
                                 select pair)
            {
                // The length check puts '|' only before the second and later entries; an empty map
                // yields an empty string.
                if (fileExtensionBuilder.Length > 0)
                {
                    fileExtensionBuilder.Append("|");
                }
                fileExtensionBuilder.Append(pair.Key);
                fileExtensionBuilder.Append(" (");

                string[] extensions = pair.Value.Where(value => value != "*.exif").ToArray();
                fileExtensionBuilder.Append(string.Join(", ", extensions));
                fileExtensionBuilder.Append(")|");
                fileExtensionBuilder.Append(string.Join(";", extensions));

                allExtensions.UnionWith(extensions);
            }

            string[] allNonFormatedExtension = allExtensions.Select(value => value.TrimStart(new[] { '*', '.' })).ToArray();
            string regexPattern = @"([^\s]+(\.(?i)(" + string.Join("|", allNonFormatedExtension) + "))$)";
            fileExtensionRegex = new Regex(regexPattern, RegexOptions.IgnoreCase);
            return fileExtensionBuilder.ToString();
        }

        /// <summary>
        /// Produces the same string as the overload above but builds no regex.
        /// </summary>
        public static string GenerateSaveFileFilter(Dictionary<string, HashSet<string>> fileTypeToExtensionsMap)
        {
            HashSet<string> allExtensions = new HashSet<string>();

            StringBuilder fileExtensionBuilder = new StringBuilder();

            foreach (var pair in from pair in fileTypeToExtensionsMap
                                 orderby pair.Key
                                 select pair)
            {
                if (fileExtensionBuilder.Length > 0)
                {
                    fileExtensionBuilder.Append("|");
                }
                fileExtensionBuilder.Append(pair.Key);
                fileExtensionBuilder.Append(" (");

                string[] extensions = pair.Value.Where(value => value != "*.exif").ToArray();
                fileExtensionBuilder.Append(string.Join(", ", extensions));
                fileExtensionBuilder.Append(")|");
                fileExtensionBuilder.Append(string.Join(";", extensions));

                allExtensions.UnionWith(extensions);
            }

            return fileExtensionBuilder.ToString();
        }

        /// <summary>
        /// Each flag adds one format. JPEG brings three extensions and TIFF brings two.
        /// StringTable.Files is used as a format string whose single argument is the format name.
        /// With every flag false, the result is only the title entry with an empty list, plus the
        /// all-files entry if that flag is set.
        /// </summary>
        public static string GetCommonImageFileFilter(out Regex fileExtensionRegex, bool jpeg, bool tiff, bool png, bool bmp, bool wmp, bool gif, bool allfiles)
        {
            var dict = new Dictionary<string, HashSet<string>>();

            if (bmp)
                dict.Add(string.Format(StringTable.Files, "BMP"), new HashSet<string> { "*.bmp" });
            if (gif)
                dict.Add(string.Format(StringTable.Files, "GIF"), new HashSet<string> { "*.gif" });
            if (jpeg)
                dict.Add(string.Format(StringTable.Files, "JPEG"), new HashSet<string> { "*.jpg", "*.jpe", "*.jpeg" });
            if (png)
                dict.Add(string.Format(StringTable.Files, "PNG"), new HashSet<string> { "*.png" });
            if (tiff)
                dict.Add(string.Format(StringTable.Files, "TIFF"), new HashSet<string> { "*.tif", "*.tiff" });
            if (wmp)
                dict.Add(string.Format(StringTable.Files, "HD Photo"), new HashSet<string> { "*.wmp" });
            return GenerateFileFilter(dict, StringTable.AllFormats, allfiles, out fileExtensionRegex);
        }
    }
}
