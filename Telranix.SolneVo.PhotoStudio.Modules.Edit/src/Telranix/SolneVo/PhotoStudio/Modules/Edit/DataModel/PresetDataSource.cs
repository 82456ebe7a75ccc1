/*
 * Builds preset groups from every folder, at any depth, under the module and common Presets roots.
 * Each .preset file in a folder becomes an item of that folder's group. Files placed directly in a
 * root are not read.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;

public class PresetDataSource : DataSource<PresetDataSource, PresetDataItem>
{
    // Preset folders
    private readonly string[] _presetPaths = new[]
    {
        Path.Combine(DirectoryHelper.ModulesDirectory, "Edit", "Assets", "Presets"),
        Path.Combine(DirectoryHelper.CommonAssetsDirectory, "Presets")
    };

    protected override void GetData(ObservableCollection<PresetDataItem> items,
        ObservableCollection<DataGroup<PresetDataItem>> groups)
    {

        foreach (var searchPath in _presetPaths)
        {
            if (!Directory.Exists(searchPath))
            {
                continue;
            }

            foreach (var directory in Directory.GetDirectories(searchPath, "*", SearchOption.AllDirectories))
            {
                var groupUniqueId = GetFriendlyDirectoryName(directory);
                var baseOrder = 0;
                // Find base order
                var underScoreIndex = groupUniqueId.IndexOf('_');
                // A numeric prefix before the first '_' sets the order. A friendly name of
                // 3_Portrait#b gives baseOrder 3 and, after the '#' cut, the id Portrait.
                // my_presets has no numeric prefix, so it stays whole with order 0.
                if (underScoreIndex != -1 && int.TryParse(groupUniqueId.Substring(0, underScoreIndex), out var result))
                {
                    groupUniqueId = groupUniqueId.Substring(underScoreIndex + 1);
                    baseOrder = result;
                }

                var hashChars = groupUniqueId.IndexOf('#');
                if (hashChars != -1)
                {
                    groupUniqueId = groupUniqueId.Substring(0, hashChars);
                }

                // Find with name localizations TextureCategory_ or Category_
                var localizeCategoryKey = StringTable.ResourceManager.GetString("TextureCategory_" + groupUniqueId, StringTable.Culture) ?? StringTable.ResourceManager.GetString("Category_" + groupUniqueId, StringTable.Culture) ?? groupUniqueId;
                
                // Matching ignores case, so same-named folders in both roots or at different
                // depths share one group; a folder without presets still gets a group.
                var group = groups.FirstOrDefault(g => string.Compare(g.UniqueId, groupUniqueId, true) == 0);
                if(group == null)
                {
                    group = new DataGroup<PresetDataItem>(groupUniqueId, localizeCategoryKey);
                    groups.Add(group);
                }

                foreach (var presetFile in Directory.GetFiles(directory, "*" + PresetDataItem.Extension))
                {
                    // Every preset in a folder takes the folder's base order as its priority. No
                    // existing-item check is made, so a name found in two folders yields two
                    // items.
                    var item = new PresetDataItem(Path.GetFileNameWithoutExtension(presetFile), presetFile, localizeCategoryKey, baseOrder);
                    items.Add(item);
                    group.Items.Add(item);
                }
            }
        }
    }
}
