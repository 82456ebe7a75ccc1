/*
 * Builds the list of vector graphics and their groups. GetData walks each subfolder of the search
 * paths as one group and creates one item per .svg or link file, while AddItem adds a single file
 * brought in by the user under the My Graphics group. Both look an item up by its unique id first,
 * so a repeated id never creates a second item.
 */
using System;
using System.Collections.ObjectModel;
using Telranix.SolneVo.Core.DataModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    // グラフィック一覧
    public class MetafileDataSource
        : DataSource<MetafileDataSource, MetafileDataItem>
    {
        /// <summary>
        /// 再生成時に最優先で参照項目に保存するための優先度
        /// </summary>
        private static int _priority = -1;

        /// <summary>
        /// Returns the existing item when one already has the computed id. Otherwise it creates the
        /// item with a link file in UserClipartsPath and adds it both to the flat list and to the
        /// My Graphics group.
        /// </summary>
        protected override MetafileDataItem AddItem(string file, ObservableCollection<MetafileDataItem> items, ObservableCollection<DataGroup<MetafileDataItem>> groups)
        {
            var uniqueId = CreateUniqueId(file, true); // ユニークID
            // uniqueIdと同名のアイテムが無いかを探す
            var item = items.FirstOrDefault(i => i.UniqueId == uniqueId);
            if (item == null)
            {
                // Priority takes the static counter and then decrements it. Items added in one
                // process therefore get -1, -2, -3 and so on, each lower than the last, and the
                // counter is shared by every instance of this source.
                item = new MetafileDataItem(uniqueId, CreateLinkFile(MetafileDataItem.UserClipartsPath, file))
                {
                    Category = StringTable.Category_Graphics_MyGraphics, Priority = _priority--,
                };

                items.Add(item);

                // The group is found by its title but created with the id "mygraphics", so the
                // lookup succeeds only when the localized title matches.
                var group = groups.FirstOrDefault(g => g.Title == StringTable.Category_Graphics_MyGraphics);
                if (group == null)
                {
                    group = new("mygraphics", StringTable.Category_Graphics_MyGraphics);
                    groups.Add(group);
                }

                group.Items.Add(item);
            }

            return item;
        }

        // グループとアイテムの取得
        protected override void GetData(ObservableCollection<MetafileDataItem> items, ObservableCollection<DataGroup<MetafileDataItem>> groups)
        {
            foreach (var path in MetafileDataItem.SearchPaths)
            {
                if (!Directory.Exists(path))
                {
                    continue;
                }

                foreach ( // 指定したパスにあるディレクトリのパスを返す
                    var groupFile in
                    Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly))
                {
                    // Each immediate subfolder is one group; ParseGroup reads its name, title and
                    // priority using the "Graphics_" prefix and StringTable.
                    ParseGroup<StringTable>(groupFile, "Graphics_",
                        out var groupName, out var groupTitle, out var groupPriority);

                    // The counter restarts at 0 for each group and advances only when a new item's
                    // initializer runs.
                    var priority = 0;

                    foreach (
                        var file in
                        Directory.EnumerateFiles(groupFile, "*.*").Where(
                            f => BitmapSourceExtensions.IsMatchExtensions(f, ".svg", DataItem.LinkExtension)))
                    {
                        // svgのファイル名
                        var fileName = Path.GetFileName(file).ToLowerInvariant();
                        
                        // ファイル名があるかを算出する
                        var item = items.FirstOrDefault(item => item.UniqueId == fileName);
                        // Ids are lower-cased file names, so A.svg in one group and a.svg in
                        // another share one id. Only the first one found becomes an item; later
                        // ones are reported through NotifyItemExist.
                        if (item == null)
                        {
                            // The search-path prefix and any leading backslashes are removed,
                            // which turns root\Frames\a.svg under the search path root into the
                            // relative name Frames\a.svg.
                            var fileUri = file.Replace(path, "").TrimStart('\\');
                            // Any exception while building or adding an item is swallowed, and
                            // that file is skipped.
                            try
                            {
                                // Priority keeps groups apart by thousands. The third new file in
                                // a group with priority 2 gets 2002; this holds only while a group
                                // has fewer than 1000 files.
                                item = new MetafileDataItem(fileName, fileUri)
                                {
                                    Category = groupTitle,
                                    Priority = groupPriority * 1000 + priority++
                                };

                                items.Add(item);

                                var group = groups.FirstOrDefault(g => g.UniqueId == groupName);
                                if (group == null)
                                {
                                    group = new DataGroup<MetafileDataItem>(groupName, groupTitle);
                                    groups.Add(group);
                                }

                                group.Items.Add(item);
                            }
                            catch (Exception) {}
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
