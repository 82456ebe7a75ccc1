/*
 * Builds and refreshes the image prop catalog. GetData first makes sure an "add images" entry
 * exists, then scans each folder directly under every prop search path for .png, .jpg and link
 * files, and files each one under a group taken from its folder. User imports go through the
 * private AddItem, which links the chosen file into the user props location and files it under the
 * "My images" group, creating that group when it is missing. Items and groups live in the
 * collections the base class passes in, and id lookups stop repeated scans or imports from adding
 * duplicates.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public class PropDataSource : DataSource<PropDataSource, PropDataItem>
    {
        /// <summary>
        /// Shared by all instances and decremented on every user import, so successive imports get
        /// -1, -2, -3 and so on, each lower than the one before.
        /// </summary>
        private static int s_priority = -1;

        private PropDataItem AddItem(string file, ObservableCollection<PropDataItem> items, ObservableCollection<DataGroup<PropDataItem>> groups, bool tocutout)
        {
            // A cutout gets a fresh GUID name ending in .png, so it never matches an existing item
            // and every cutout import adds a new entry. Any other file takes the id from
            // CreateUniqueId, and that id is what the duplicate check below compares.
            string uniquefile = tocutout ? $"{Guid.NewGuid()}.png" : CreateUniqueId(file, true);

            // Verify if the file is already imported
            PropDataItem existing = tocutout ? null : items.FirstOrDefault(i => i.UniqueId == uniquefile);
            // When an item with this id is already present, it is returned unchanged and nothing
            // is added to the items or groups.
            if (existing == null)
            {
                // Add the prop to the user location
                var item = new PropDataItem(uniquefile, CreateLinkFile(PropDataItem.UserPropsPath, file))
                {
                    Category = StringTable.Category_Images_MyImages,
                    Priority = s_priority--
                };
                if (tocutout)
                {
                    // If Cutout throws, the item is not yet in any collection and the exception
                    // goes to the caller; TryImportWithCutout catches it and continues with the
                    // next file.
                    item.Cutout();
                }

                items.Add(item);

                // Add the prop to the "My images" group 
                var group = groups.FirstOrDefault(g => g.Title == StringTable.Category_Images_MyImages);
                if (group == null)
                {
                    group = new DataGroup<PropDataItem>("myimages", StringTable.Category_Images_MyImages);
                    groups.Add(group);
                }

                group.Items.Add(item);

                return item;
            }
            else
            {
                return existing;
            }
        }

        #region DataSource methods 

        protected override PropDataItem AddItem(string file, ObservableCollection<PropDataItem> items, ObservableCollection<DataGroup<PropDataItem>> groups)
        {
            return AddItem(file, items, groups, false);
        }

        /// <summary>
        /// Imports every chosen file as a cutout. A file that throws is skipped without any message
        /// and the rest are still imported. The result is true only if at least one item was added,
        /// so a cancelled dialog also returns false.
        /// </summary>
        public bool TryImportWithCutout(string title, string filter, bool multiselect, out List<PropDataItem> imported, string initialDirectory = null)
        {
            imported = new List<PropDataItem>();

            var picker = FilePicker.GetOpenFilePicker(System.Windows.Application.Current.MainWindow, title, filter, multiselect, initialDirectory);

            if (picker.ShowDialog())
            {
                for (int i = 0; i < picker.FileNames.Length; i++)
                {
                    try
                    {
                        PropDataItem propref = AddItem(picker.FileNames[i], _items, _groups, true);

                        imported.Add(propref);
                    }
                    catch (Exception) { }
                }
            }

            return imported.Count > 0;
        }

        protected override void GetData(ObservableCollection<PropDataItem> items, ObservableCollection<DataGroup<PropDataItem>> groups)
        {
            // Create the "Add images" item
            var plus = items.FirstOrDefault(i => i.UniqueId == DataItem.PlusID);
            // The plus entry is created only on the first call. Later calls find it by id and pass
            // it to NotifyItemExist instead of adding it again.
            if (plus == null)
            {
                plus = new PropDataItem(DataItem.PlusID, null)
                {
                    Category = StringTable.Category_Images_MyImages,
                    CanAddNew = true,
                    Priority = int.MinValue
                };
                items.Add(plus);

                GetFriendlyDirectoryName(PropDataItem.UserPropsPath);
                var group = groups.FirstOrDefault(g => g.UniqueId == "myimages");
                if (group == null)
                {
                    group = new DataGroup<PropDataItem>("myimages", StringTable.Category_Images_MyImages);
                    groups.Add(group);
                }

                group.Items.Add(plus);
            }
            else
            {
                NotifyItemExist(plus);
            }

            int order;
            string category;
            foreach (string path in PropDataItem.SearchPaths)
            {
                if (Directory.Exists(path))
                {
                    foreach (string folder in Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly))
                    {
                        // ParseGroup fills in the group id, category and order for this folder,
                        // and every file in the folder shares them.
                        ParseGroup<StringTable>(folder, "Images_", out string groupId, out category, out order);

                        // i counts the items built in this folder and starts again at zero for
                        // each folder.
                        int i = 0;
                        foreach (string file in Directory.EnumerateFiles(folder, "*.*").Where(f => f.IsMatchExtensions(".png", DataItem.LinkExtension, ".jpg")))
                        {
                            // The id is the bare file name in lower case. Cat.PNG and cat.png in
                            // different folders or search paths therefore share one id, and only
                            // the first one found becomes an item.
                            string fileId = Path.GetFileName(file).ToLowerInvariant();
                            PropDataItem item = items.FirstOrDefault(i => i.UniqueId == fileId);
                            if (item == null)
                            {
                                // id is not serialized, use the file name as unique id (case insensitive)
                                string relativefile = file.Replace(path, "").TrimStart('\\');

                                // The stored name is relative to the search path: with path
                                // C:\Props and file C:\Props\Animals\cat.png it becomes
                                // Animals\cat.png. A file whose item cannot be built or grouped is
                                // skipped silently and the scan goes on.
                                try
                                {
                                    // With order 3 and i at 2, the priority is 3002. Folders
                                    // therefore sort by order and files by scan position, while a
                                    // folder holds fewer than 1000 files; i only advances once the
                                    // constructor succeeds.
                                    item = new PropDataItem(fileId, relativefile)
                                    {
                                        Category = category,
                                        Priority = order * 1000 + i++ // Ensure sorting in group
                                    };

                                    items.Add(item);

                                    var group = groups.FirstOrDefault(g => g.UniqueId == groupId);
                                    if (group == null)
                                    {
                                        group = new DataGroup<PropDataItem>(groupId, category);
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
