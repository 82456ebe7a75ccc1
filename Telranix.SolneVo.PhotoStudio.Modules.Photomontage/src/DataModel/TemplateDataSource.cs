/*
 * Fills the template gallery. It first makes sure the special custom entry exists in the "custom"
 * group. It then scans each folder directly under every template search path for .zip packages and
 * turns each one into a TemplateDataItem, grouped by its folder. On repeated calls, items already
 * in the collections are matched by id and passed to NotifyItemExist instead of being added again.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public class TemplateDataSource : DataSource<TemplateDataSource, TemplateDataItem>
    {
        #region DataSource methods 

        protected override void GetData(ObservableCollection<TemplateDataItem> items, ObservableCollection<DataGroup<TemplateDataItem>> groups)
        {
            var special = items.FirstOrDefault(i => i.UniqueId == TemplateDataItem.SpecialID);
            if (special == null)
            {
                // A null file name means no package backs this entry; TemplateDataItem gives it
                // Size.Empty and the placeholder thumbnail.
                special = new TemplateDataItem(TemplateDataItem.SpecialID, null)
                {
                    Category = StringTable.Category_Templates_Custom,
                    Description = StringTable.Templates_Custom_Original
                };
                items.Add(special);

                var group = groups.FirstOrDefault(g => g.UniqueId == "custom");
                if (group == null)
                {
                    group = new DataGroup<TemplateDataItem>("custom", StringTable.Category_Templates_Custom);
                    groups.Add(group);
                }

                group.Items.Add(special);
            }
            else
            {
                NotifyItemExist(special);
            }

            int order;
            string category;
            foreach (string path in TemplateDataItem.SearchPaths)
            {
                if (Directory.Exists(path))
                {
                    foreach (string folder in Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly))
                    {
                        // ParseGroup fills in the group id, category and order for this folder,
                        // and every template in it shares them.
                        ParseGroup<StringTable>(folder, "Templates_", out string groupId, out category, out order);

                        int i = 0;
                        foreach (string file in Directory.GetFiles(folder, "*.zip"))
                        {
                            // The id is the lower-cased file name, so the same name in two folders
                            // or search paths yields one item: the first one found.
                            string fileId = Path.GetFileName(file).ToLowerInvariant();
                            TemplateDataItem item = items.FirstOrDefault(i => i.UniqueId == fileId);
                            if (item == null)
                            {
                                // id is not serialized, use the file name as unique id (case insensitive)
                                string relativefile = file.Replace(path, "").TrimStart('\\');
                                
                                // The stored name is relative to the search path, for example
                                // Paper\A4 - Portrait.zip. A package whose item cannot be built or
                                // grouped is skipped silently.
                                try
                                {
                                    // With order 2 and i at 4, the priority is 2004, which keeps
                                    // templates in scan order within their folder while a folder
                                    // holds fewer than 1000 files.
                                    item = new TemplateDataItem(fileId, relativefile)
                                    {
                                        Category = category,
                                        Priority = order * 1000 + i++ // Ensure sorting in group
                                    };

                                    // The comparison uses the lower-cased id, so "A4 -
                                    // Landscape.zip" on disk still matches. Any other file gets no
                                    // description here.
                                    if (fileId == "a4 - landscape.zip")
                                    {
                                        item.Description = StringTable.Templates_Custom_Landscape;
                                    }
                                    else if (fileId == "a4 - portrait.zip")
                                    {
                                        item.Description = StringTable.Templates_Custom_Portrait;
                                    }

                                    items.Add(item);

                                    // Groups are keyed by the parsed folder id. The group is
                                    // created with the first file added from that folder.
                                    var group = groups.FirstOrDefault(g => g.UniqueId == groupId);
                                    if (group == null)
                                    {
                                        group = new DataGroup<TemplateDataItem>(groupId, category);
                                        groups.Add(group);
                                    }

                                    group.Items.Add(item);
                                }
                                catch (Exception)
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

        #endregion
    }
}
