/*
 * Loads LUT items from the .cube files inside each pack folder of the LUT search paths and groups
 * them by pack. A pack named auto supplies the single Auto item, and a pack named featured fills
 * the static Filters list; neither kind goes into items or groups, while every other pack becomes
 * a group. Auto and Filters call Instance.GetDataCore() before reading, since only GetData fills
 * their fields.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;

public class LutDataSource : DataSource<LutDataSource, LutDataItem>
{
    private static ObservableCollection<LutDataItem> _featured = new ObservableCollection<LutDataItem>();
    private static LutDataItem _auto;

    #region Properties

    public static LutDataItem Auto
    {
        get
        {
            Instance.GetDataCore();
            return _auto;
        }
    }
    public static ReadOnlyObservableCollection<LutDataItem> Filters
    {
        get
        {
            Instance.GetDataCore();
            // Each call returns a new read-only wrapper, but over the same live _featured
            // collection, so later additions still show through it.
            return new ReadOnlyObservableCollection<LutDataItem>(_featured);
        }
    }
    #endregion

    /// <inheritdoc />
    protected override void GetData(ObservableCollection<LutDataItem> items,
        ObservableCollection<DataGroup<LutDataItem>> groups)
    {
        foreach (var searchPath in LutDataItem.SearchPaths)
        {

            if (!Directory.Exists(searchPath))
            {
                continue;
            }

            foreach (var inPack in Directory.GetDirectories(searchPath, "*", SearchOption.TopDirectoryOnly))
            {
                const string localizedKey = "Luts_";
                ParseGroup<StringTable>(inPack, localizedKey, out var groupUniqueId, out var localizeCategoryKey, out var baseOrder);

                var count = 0;
                foreach (var file in Directory.GetFiles(inPack, "*.cube"))
                {
                    // The key keeps the .cube extension, lowercased, and is checked only against
                    // items, so auto and featured LUTs never reach the duplicate branch.
                    var key = Path.GetFileName(file).ToLowerInvariant();
                    var item = items.FirstOrDefault(item => item.UniqueId == key);
                    if (item == null)
                    {
                        var fileName = file.Replace(searchPath, "").TrimStart('\\');
                        try
                        {
                            // count advances for each item constructed in this pack, including
                            // auto and featured ones; with baseOrder 1 the third gets Priority
                            // 1002.
                            item = new LutDataItem(key, fileName)
                            {
                                Category = localizeCategoryKey,
                                Priority = baseOrder * 1000 + count++
                            };

                            if (groupUniqueId == "auto")
                            {
                                // If the auto pack holds several LUTs, each one overwrites _auto,
                                // so the last file enumerated wins.
                                _auto = item;
                                item.Usage = LutUsage.Auto;
                            }
                            else if (groupUniqueId == "featured")
                            {
                                _featured.Add(item);
                                item.Usage = LutUsage.Filter;
                            }
                            else
                            {
                                items.Add(item);
                                // Groups are keyed by the parsed pack id and created on first use.
                                var group = groups.FirstOrDefault(g => g.UniqueId == groupUniqueId);
                                if (group == null)
                                {
                                    group = new DataGroup<LutDataItem>(groupUniqueId, localizeCategoryKey);
                                    groups.Add(group);
                                }

                                group.Items.Add(item);
                            }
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
    }
}
