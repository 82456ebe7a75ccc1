/*
 * Builds the text asset catalogue from disk. ParseGroup turns every immediate subfolder of each
 * search path into a group id, category and priority, and each .txt file inside becomes a
 * TextDataItem keyed by its lower-cased file name. A group is created only when its first item is
 * added, so a folder without .txt files yields no group. An id that is already present goes to
 * NotifyItemExist instead of being added again.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    using Telranix.SolneVo.Core.DataModel;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    public class TextDataSource : DataSource<TextDataSource, TextDataItem>
    {
        protected override void GetData(ObservableCollection<TextDataItem> items, ObservableCollection<DataGroup<TextDataItem>> groups)
        {
            foreach (var rootDir in TextDataItem.SearchPaths)
            {
                if (Directory.Exists(rootDir))
                {
                    var dirs = Directory.GetDirectories(rootDir, "*", SearchOption.TopDirectoryOnly);
                    foreach (var dir in dirs)
                    {
                        ParseGroup<StringTable>(dir, "Texts_", out var uniqueId,out var category,out var priority);

                        foreach (var file in Directory.GetFiles(dir, "*.txt"))
                        {
                            // Ids ignore the folder, so two files with the same name in different
                            // folders share one item, and the second one counts as already
                            // present.
                            var uniqueFileId = Path.GetFileName(file).ToLowerInvariant();

                            var item = items.FirstOrDefault(item => item.UniqueId == uniqueFileId);
                            if (item == null)
                            {
                                // A failure while creating or adding this item skips just this
                                // file, and the scan goes on.
                                try
                                {
                                    // Example: root R and file R\Cards\hi.txt give the relative
                                    // path Cards\hi.txt, because the root is cut out and the
                                    // leading backslash is trimmed.
                                    var relPath = file.Replace(rootDir, "").TrimStart('\\');

                                    item = new TextDataItem(uniqueFileId, relPath)
                                    {
                                        Category = category,
                                        Priority = priority,
                                    };

                                    items.Add(item);

                                    var group = groups.FirstOrDefault(g => g.UniqueId == uniqueId);

                                    if (group == null)
                                    {
                                        group = new DataGroup<TextDataItem>(uniqueId, category);
                                        groups.Add(group);
                                    }

                                    group.Items.Add(item);
                                }
                                catch
                                {

                                }
                            }
                            else
                            {
                                NotifyItemExist(item);
                            }
                        }
                    }
                }
            }
        }
    }
}
