/*
 * Fills the sky gallery from three places: files the user adds (AddItem), zip archives in the
 * marketplace folder, and the subfolders of each SkyDataItem.SearchPaths entry. Items are matched
 * by UniqueId. An id that is already present is not added again; NotifyItemExist is called for it
 * instead, so calling GetData again over the same collections does not duplicate entries. Groups
 * are created when they are first needed and each item goes into exactly one group. Priorities
 * separate the sources: the add item gets int.MinValue, user additions get decreasing negative
 * numbers, marketplace entries get 0, and folder items get categoryPriority * 1000 plus their
 * position.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel
{
    /// <summary>
    /// Provides data for Skys in the designer.
    /// </summary>
    public class SkyDataSource : DataSource<SkyDataSource, SkyDataItem>
    {
        /// <summary>
        /// Static counter shared by all instances; the first user-added item gets -1, the next -2,
        /// and so on, so each addition gets a distinct and lower value.
        /// </summary>
        private static int s_lowPriority = -1;

        #region Overrides of DataSource<SkyDataSource,SkyDataItem>
        /// <summary>
        /// The item's path is the link file that CreateLinkFile returns for UserSkiesPath, so the
        /// entry refers to the link file and not directly to the picked file. If the id is already
        /// in the list, the existing item is returned unchanged.
        /// </summary>
        protected override SkyDataItem AddItem(string file, ObservableCollection<SkyDataItem> items, ObservableCollection<DataGroup<SkyDataItem>> groups)
        {
            // Create a unique id.

            var uniqueId = CreateUniqueId(file, true);

            // Search item.
            var item = items.FirstOrDefault(i => i.UniqueId == uniqueId);

            // Add item if not exist.
            if (item == null)
            {
                item = new SkyDataItem(uniqueId, CreateLinkFile(SkyDataItem.UserSkiesPath, file))
                {
                    Category = StringTable.Category_Skies_MySkies,
                    Priority = s_lowPriority--
                };

                items.Add(item);

                // Search group and add item.
                var itemGroup = groups.FirstOrDefault(g => g.Title == StringTable.Category_Skies_MySkies);
                if (itemGroup == null)
                {
                    // Created with the id "myskies", the same id that GetData looks up, so both
                    // paths share one group.
                    itemGroup = new DataGroup<SkyDataItem>("myskies", StringTable.Category_Skies_MySkies);
                    groups.Add(itemGroup);
                }

                itemGroup.Items.Add(item);
            }

            // Notify the item has been added.
            return item;
        }

        protected override void GetData(ObservableCollection<SkyDataItem> items, ObservableCollection<DataGroup<SkyDataItem>> groups)
        {
            // Create the Add item if doesn't exist.
            var plusItem = items.FirstOrDefault(i => i.UniqueId == DataItem.PlusID);

            if (plusItem == null)
            {
                plusItem = new SkyDataItem(DataItem.PlusID, null)
                {
                    Category = StringTable.Category_Skies_MySkies,
                    CanAddNew = true,
                    Priority = int.MinValue
                };

                items.Add(plusItem);

                // Search group and add item.
                var itemGroup = groups.FirstOrDefault(g => g.UniqueId == "myskies");
                if (itemGroup == null)
                {
                    itemGroup = new DataGroup<SkyDataItem>("myskies", StringTable.Category_Skies_MySkies);
                    groups.Add(itemGroup);
                }

                itemGroup.Items.Add(plusItem);
            }
            else
            {
                NotifyItemExist(plusItem);
            }


            #region Look for Skies in marketplace

            // Look for marketplace folders

            string marketPlaceFolder = DirectoryHelper.GetMarketplaceFolder(
                                                        new[] { "SkyReplacement", "Skies" });
            if (Directory.Exists(marketPlaceFolder))
            {
                // Every file in the folder is tried as a zip. Any failure to open or read it,
                // including a file that is not a zip, is swallowed by the outer empty catch and
                // the file is skipped.
                foreach (string file in Directory.GetFiles(marketPlaceFolder, "*.*"))
                {
                    // Open file for read
                    try
                    {
                        // Because leaveOpen is false, disposing the archive also closes the
                        // FileStream.
                        using (ZipArchive za = new ZipArchive(new FileStream(file, FileMode.Open,
                            FileAccess.Read), ZipArchiveMode.Read, false))
                        {
                            foreach (var zipArchiveEntry in za.Entries)
                            {
                                // Directory entries in a zip have length 0, so this keeps only
                                // real files.
                                if (zipArchiveEntry.Length > 0)
                                {
                                    // Ids are lower-cased entry names without their folder. The
                                    // same file name in two archives, or in an archive and a
                                    // folder, produces a single item, and the first one found
                                    // wins.
                                    string itemId = zipArchiveEntry.Name.ToLowerInvariant();
                                    // Example: in Pack.zip, the entry "Sunsets/a.jpg" goes to
                                    // group "Sunsets" with category "Sunsets", while a root entry
                                    // "a.jpg" goes to group "Pack.zip" with category "Pack".
                                    string itemGroupTitle =
                                        zipArchiveEntry.FullName.Contains("/") ?
                                            Path.GetDirectoryName(zipArchiveEntry.FullName)
                                            : Path.GetFileName(file);

                                    string itemCategoryTitle = Path.GetFileNameWithoutExtension(itemGroupTitle);
                                    int itemPriority = 0;

                                    // Create the Add item if doesn't exist.
                                    var item = items.FirstOrDefault(i => i.UniqueId == itemId);

                                    if (item == null)
                                    {
                                        // Store the file path inside archive to prepare for export
                                        string zipInsideFilePath = String.Format("{0}/{1}", file, zipArchiveEntry.FullName);
                                        try
                                        {
                                            item = new SkyDataItem(itemId, zipInsideFilePath)
                                            {
                                                Category = itemCategoryTitle,
                                                Priority = itemPriority
                                            };

                                            items.Add(item);

                                            // Search group and add item.
                                            var itemGroup = groups.FirstOrDefault(g => g.UniqueId == itemGroupTitle);
                                            if (itemGroup == null)
                                            {
                                                itemGroup = new DataGroup<SkyDataItem>(itemGroupTitle,
                                                    itemCategoryTitle);
                                                groups.Add(itemGroup);
                                            }

                                            itemGroup.Items.Add(item);
                                        }
                                        catch (Exception fe)
                                        {
                                            // Only the current entry is skipped; the remaining
                                            // entries in the archive are still processed.
                                            Debug.WriteLine("SkyDataSource Skipping bad file " + zipArchiveEntry.Name +
                                                            ", reason " + fe.Message);
                                            continue;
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
                    catch
                    {
                    }
                }
            }
            #endregion Look for Skies in marketplace

            #region Look for Skies in standard folder

            // The category title and priority are declared outside the loops; ParseGroup sets
            // them anew (out) for every folder.
            string categoryTitle = null;
            int categoryPriority = 0;
            // Folders are scanned in SearchPaths order (built-in first, then the user area), so a
            // built-in file claims an id before a user file with the same name.
            foreach (string folder in SkyDataItem.SearchPaths)
            {
                // Search folders.
                if (Directory.Exists(folder))
                {
                    foreach (string dir in Directory.GetDirectories(folder, "*", SearchOption.TopDirectoryOnly))
                    {
                        string groupTitle = null;
                        // ParseGroup sets the group id, category title and category priority for
                        // this folder from its name and the "Skies_" prefix.
                        ParseGroup<StringTable>(dir, "Skies_", out groupTitle, out categoryTitle, out categoryPriority);

                        // Resets for each folder and only counts items that are newly added.
                        int itemPriority = 0;

                        // Search items
                        var files = Directory.GetFiles(dir, "*.*").Where(f =>
                            f.IsMatchExtensions(DataItem.LinkExtension, ".jpg"));
                        foreach (var file in files)
                        {
                            var itemId = Path.GetFileName(file).ToLowerInvariant();

                            // Create the Add item if doesn't exist.
                            var item = items.FirstOrDefault(i => i.UniqueId == itemId);

                            if (item == null)
                            {
                                // Stores the path relative to the search folder. Example: folder
                                // C:\M\Skies and file C:\M\Skies\Blue\x.jpg give "Blue\x.jpg".
                                string path = file.Replace(folder, "").TrimStart('\\');
                                try
                                {
                                    // Example: with categoryPriority 3, the first three new files
                                    // in the folder get priorities 3000, 3001 and 3002.
                                    item = new SkyDataItem(itemId, path)
                                    {
                                        Category = categoryTitle,
                                        Priority = categoryPriority * 1000 + itemPriority++
                                    };

                                    items.Add(item);

                                    // Search group and add item.
                                    var itemGroup = groups.FirstOrDefault(g => g.UniqueId == groupTitle);
                                    if (itemGroup == null)
                                    {
                                        itemGroup = new DataGroup<SkyDataItem>(groupTitle, categoryTitle);
                                        groups.Add(itemGroup);
                                    }

                                    itemGroup.Items.Add(item);
                                }
                                catch (Exception fe)
                                {
                                    Debug.WriteLine("SkyDataSource Skipping bad file " + path +
                                                    ", reason " + fe.Message);
                                    continue;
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
            #endregion
        }
        #endregion
    }
}
