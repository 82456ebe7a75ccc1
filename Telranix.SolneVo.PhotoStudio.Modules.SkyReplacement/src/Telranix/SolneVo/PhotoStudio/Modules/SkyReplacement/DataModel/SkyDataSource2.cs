/*
 * Defines a lighter sky entry type and a data source that builds the folder list fresh on each
 * read: first the user's SkyReplacement\Skies folder, then the built-in assets folder. A zip entry
 * becomes a SkyDataEntry whose id and path are both the relative path inside the archive.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel
{
    public class SkyDataEntry : DataEntry
    {
        public SkyDataEntry(string uniqueId, string path)
            : base(uniqueId, path)
        {
        }
    }

    public sealed class SkyDataSource2 : DataSourceBase<SkyDataEntry>
    {
        protected override IEnumerable<string> SearchFolders
        {
            get
            {
                return new[]
                {
                    Path.Combine(DirectoryHelper.GetUserDirectory("SkyReplacement"), "Skies"),
                    // Builtin images
                    Path.Combine(DirectoryHelper.ModulesDirectory, "SkyReplacement", "Assets", "Skies")
                };
            }
        }

        protected override SkyDataEntry AddZipItemCore(ZipArchive archive, string relativePath)
        {
            archive.Entries.FirstOrDefault(e => e.FullName.EndsWith(relativePath));
            return new SkyDataEntry(relativePath, relativePath);
        }
    }
}
