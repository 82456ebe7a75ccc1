/*
 * Builds the frame catalogue by scanning each search path for pack folders, and each pack for one
 * subfolder per frame. ParseGroup derives a group name, a localized category key and a base order
 * that the pack's frames share. Each new frame goes into both the flat items list and its group.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;

public class FrameDataSource : DataSource<FrameDataSource, FrameDataItem>
{
    /// <inheritdoc />
    protected override void GetData(ObservableCollection<FrameDataItem> items,
        ObservableCollection<DataGroup<FrameDataItem>> groups)
    {
        var stopwatch = Stopwatch.StartNew();

        foreach (var searchPath in FrameDataItem.SearchPaths)
        {
            if (!Directory.Exists(searchPath))
            {
                continue;
            }

            foreach (var inPackDirectory in Directory.GetDirectories(searchPath, "*", SearchOption.TopDirectoryOnly))
            {
                var localizedKey = "Frames_";
                ParseGroup<StringTable>(inPackDirectory, localizedKey, out var groupName, out var localizeCategoryKey, out var baseOrder);

                var count = 0;
                foreach (var directory in Directory.GetDirectories(inPackDirectory, "*", SearchOption.TopDirectoryOnly))
                {
                    var key = Path.GetFileName(directory).ToLowerInvariant();
                    // Keys are lowercase folder names, so a frame already found under an earlier
                    // search path is only reported through NotifyItemExist.
                    var item = items.FirstOrDefault(item => item.UniqueId == key);
                    if (item == null)
                    {
                        try
                        {
                            const string toRead = "frame.json";
                            var thumbnail = Path.Combine(directory, toRead);
                            // The text is discarded; the read only proves frame.json is readable,
                            // and a failure skips the folder through the catch.
                            File.ReadAllText(thumbnail);

                            // Keeps the path relative to its search path.
                            var fileName = thumbnail.Replace(searchPath, "").TrimStart('\\');
                            // count++ runs only after the read succeeds, so with baseOrder 2 the
                            // first two valid frames get Priority 2000 and 2001.
                            item = new FrameDataItem(key, fileName)
                            {
                                Category = localizeCategoryKey,
                                Priority = baseOrder * 1000 + count++
                            };
                            items.Add(item);

                            // A group appears with its pack's first valid frame, so a pack without
                            // one gets no group.
                            var group = groups.FirstOrDefault(g => g.UniqueId == groupName);
                            if (group == null)
                            {
                                group = new DataGroup<FrameDataItem>(groupName, localizeCategoryKey);
                                groups.Add(group);
                            }

                            group.Items.Add(item);
                        }
                        catch (Exception)
                        {
                            // Invalid content
                        }
                    }
                    else
                    {
                        NotifyItemExist(item);
                    }
                }
            }
        }

        stopwatch.Stop();
    }
}
