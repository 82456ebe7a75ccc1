/*
 * Builds the texture list and its groups by scanning each existing root in
 * TextureDataItem.SearchPaths. Every top-level subfolder names a group, and an optional '#' suffix
 * on that folder selects the blend mode for each texture in it. Each file inside becomes a
 * TextureDataItem keyed by its lower-cased file name and is added both to items and to its group.
 * A file whose key is already in items is reported through NotifyItemExist instead.
 */
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;
using Telranix.SolneVo.Imaging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel
{
    public class TextureDataSource : DataSource<TextureDataSource, TextureDataItem>
    {
        protected override void GetData(System.Collections.ObjectModel.ObservableCollection<TextureDataItem> items,
            System.Collections.ObjectModel.ObservableCollection<DataGroup<TextureDataItem>> groups)
        {
            var sw = Stopwatch.StartNew();

            foreach (var path in TextureDataItem.SearchPaths)
            {
                if (Directory.Exists(path))
                {
                    // Only direct subfolders are read; files in a root itself or in deeper folders
                    // are not listed.
                    var subdirectories = Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
                    foreach (var item in subdirectories)
                    {
                        string groupName;
                        string category = null;
                        int priority = 0;
                        var sub = item;
                        TextureBlendMode mode = 0;
                        // The text after the first '#' in the full path is parsed as a
                        // TextureBlendMode name or number; a failed parse, which is
                        // case-sensitive, leaves mode 0.
                        int index = sub.IndexOf('#');
                        if (index != -1)
                        {
                            string str = sub;
                            int startIndex = index + 1;
                            if (!Enum.TryParse(str.Substring(startIndex, str.Length - startIndex), out mode))
                            {
                                mode = 0;
                            }
                            // Group parsing sees only the part before the '#', so the suffix does
                            // not reach the group name.
                            sub = sub.Substring(0, index);
                        }
                        ParseGroup<StringTable>(sub, "Textures_", out groupName, out category, out priority);

                        // Create an item for each image file
                        int priorityOffset = 0;

                        var imageFiles = Directory.GetFiles(item, "*.*");
                        foreach (var imageFile in imageFiles)
                        {
                            var fileName = Path.GetFileName(imageFile).ToLowerInvariant();
                            // Because the key is the lower-cased name, the same file name in two
                            // folders or two roots yields one item, kept from the folder scanned
                            // first.
                            var texture = items.FirstOrDefault(t => t.UniqueId == fileName);
                            if (texture == null)
                            {
                                // The stored path is relative to the root, so a file at
                                // root\Wood\a.png is stored as Wood\a.png.
                                var imageFilePath = imageFile.Replace(path, "").TrimStart(new[] { '\\' });
                                // Any exception while creating or grouping this texture skips the
                                // file; if the failure comes after the item was added to items,
                                // the item stays there.
                                try
                                {
                                    texture = new TextureDataItem(fileName, imageFilePath, mode)
                                    {
                                        Category = category,
                                        Priority = (priority * 1000) + priorityOffset++
                                    };
                                    items.Add(texture);

                                    // Add the texture to its corresponding group
                                    var group = groups.FirstOrDefault(g => g.UniqueId == groupName);
                                    if (group == null)
                                    {
                                        group = new DataGroup<TextureDataItem>(groupName, category);
                                        groups.Add(group);
                                    }

                                    group.Items.Add(texture);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                NotifyItemExist(texture);
                            }
                        }
                    }
                }
            }

            sw.Stop();
        }
    }
}
