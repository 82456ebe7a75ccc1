/*
 * Lazily builds and caches, per concrete subclass, a catalogue of items and their category groups,
 * which the subclass fills in its GetData override. The static members all work through the
 * singleton Instance and first call GetDataCore, which fills the collections once. Reload does a
 * mark-and-sweep: BeginReload flags every item, NotifyItemExist clears the flag on items still
 * found, and EndReload drops flagged items and emptied groups. Protected helpers turn folder names
 * into ids, priorities and localized names, and write link files for imported files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Telranix.SolneVo.Core.DataModel
{
    // An abstract base class that holds a singleton catalogue of items and their groups
    public abstract class DataSource<TDataSource, TDataItem>
        where TDataSource : DataSource<TDataSource, TDataItem>, new()
        where TDataItem : DataItem
    {
        // return the singleton instance
        public static TDataSource Instance { get; } = new TDataSource();

        /// <summary>
        /// Held while the collections are created and, in GetDataCore, during the first load.
        /// </summary>
        protected object _lock;
        /// <summary>
        /// Null until first loaded; GetDataCore treats null as "not yet loaded".
        /// </summary>
        protected DeferrableObservableCollection<TDataItem> _items;
        protected ObservableCollection<DataGroup<TDataItem>> _groups;

        protected DataSource()
        {
            _lock = new object();
        }

        // This function is template method pattern which is overriden by concrete case class
        protected abstract void GetData(ObservableCollection<TDataItem> items, ObservableCollection<DataGroup<TDataItem>> groups);

        /// <summary>
        /// Each get returns a new read-only wrapper over the same live collection, so later changes
        /// show through it.
        /// </summary>
        public static ReadOnlyObservableCollection<TDataItem> Items
        {
            get
            {
                Instance.GetDataCore();
                return new ReadOnlyObservableCollection<TDataItem>(Instance._items);
            }
        }

        public static ReadOnlyObservableCollection<DataGroup<TDataItem>> Groups
        {
            get
            {
                Instance.GetDataCore();
                return new ReadOnlyObservableCollection<DataGroup<TDataItem>>(Instance._groups);
            }
        }

        /// <summary>
        /// Returns false when no item has this id; otherwise the result of item.Delete(), though
        /// the item is removed from memory whatever Delete returns. A group is matched by Title
        /// equal to the item's Category and is removed once it holds no items.
        /// </summary>
        public static bool RemoveItem(string uniqueId)
        {
            Instance.GetDataCore();
            TDataItem item = Instance._items.FirstOrDefault(i => i.UniqueId == uniqueId);
            if (item != null)
            {
                bool res = item.Delete();
                DataGroup<TDataItem> group = Instance._groups.FirstOrDefault(g => g.Title == item.Category);
                if (group != null)
                {
                    group.Items.Remove(item);
                    if (group.Items.Count == 0)
                        Instance._groups.Remove(group);
                }
                Instance._items.Remove(item);
                return res;
            }
            return false;
        }

        /// <summary>
        /// imported is set before the dialog opens, so it is non-null even when the dialog is
        /// cancelled. A file whose AddItem throws is skipped and the remaining files are still
        /// tried.
        /// </summary>
        public static bool TryImport(string title, string filter, bool multiselect, out List<TDataItem> imported, string initialDirectory = null)
        {
            //get data
            Instance.GetDataCore();
            imported = new List<TDataItem>();
            //select files
            FilePicker dialog = FilePicker.GetOpenFilePicker(System.Windows.Application.Current.MainWindow,
                title, filter, multiselect, initialDirectory);
            if (dialog.ShowDialog())
            {
                for (int i = 0; i < dialog.FileNames.Length; ++i)
                {
                    try
                    {
                        TDataItem item = Instance.AddItem(dialog.FileNames[i], Instance._items, Instance._groups);
                        imported.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return imported.Count > 0;
        }

        /// <summary>
        /// Example: path "...\10_Rock &amp; Roll" gives "10_Rock_and_Roll", then uniqueId
        /// "Rock_and_Roll" with priority 10. The name is looked up as "Category_" + prefix + id,
        /// then "Category_" + id, and otherwise the id itself is used. The id is lowered only after
        /// the lookups. TStringTable needs static ResourceManager and Culture properties, read by
        /// reflection.
        /// </summary>
        protected void ParseGroup<TStringTable>(string path, string prefix, out string uniqueId, out string displayName, out int priority)
        {
            uniqueId = Path.GetFileName(path).Replace(' ', '_').Replace("&", "and");
            priority = 0;
            int i = uniqueId.IndexOf('_');
            if (i != -1 && int.TryParse(uniqueId.Substring(0, i), out int p))
            {
                uniqueId = uniqueId.Substring(i + 1, uniqueId.Length - i - 1);
                priority = p;
            }

            // retrieve string from language pack
            Type type = typeof(TStringTable);
            System.Resources.ResourceManager resourceManager = type.GetProperty("ResourceManager").GetValue(null) as System.Resources.ResourceManager;
            System.Globalization.CultureInfo culture = type.GetProperty("Culture").GetValue(null) as System.Globalization.CultureInfo;

            displayName = default(string);
            if (!string.IsNullOrEmpty(prefix))
            {
                displayName = resourceManager.GetString(string.Concat("Category_", prefix, uniqueId), culture);
            }
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = resourceManager.GetString("Category_" + uniqueId, culture);
            }
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = uniqueId;
            }
            uniqueId = uniqueId.ToLowerInvariant();
        }

        /// <summary>
        /// Same name normalization as ParseGroup, without splitting off a priority.
        /// </summary>
        protected string GetFriendlyDirectoryName(string path)
        {
            return Path.GetFileName(path).Replace(' ', '_').Replace("&", "and");
        }

        /// <summary>
        /// "03_Jazz" becomes "Jazz" and returns 3; "Jazz_Fusion" stays unchanged and returns 0
        /// because "Jazz" is not an integer.
        /// </summary>
        protected int GetPriority(ref string groupName)
        {
            int index = groupName.IndexOf('_');
            if (index != -1 && int.TryParse(groupName.Substring(0, index), out int priority))
            {
                groupName = groupName.Substring(index + 1);
                return priority;
            }

            return 0;
        }

        /// <summary>
        /// The null check is inside the lock, so concurrent first callers load only once. If
        /// GetData throws, _items stays non-null and the load is not retried.
        /// </summary>
        protected void GetDataCore()
        {
            lock (_lock)
            {
                if (_items != null)
                    return;
                _items = new DeferrableObservableCollection<TDataItem>();
                _groups = new ObservableCollection<DataGroup<TDataItem>>();
                using (_items.DeferRefresh())
                {
                    GetData(_items, _groups);
                }
            }
        }

        /// <summary>
        /// Unlike GetDataCore, the reload itself runs outside the lock.
        /// </summary>
        public static void Reload()
        {
            Instance.GetData();
        }

        protected void BeginReload()
        {
            // The cast is needed to reach the exist field through the generic type.
            _items.ForEach(i => ((DataItem)i).exist = true);
        }

        protected void EndReload()
        {
            // Walks backwards so RemoveAt does not shift items not yet visited. A flagged item is
            // also removed from every group whose Title matches its Category.
            for (int i = _items.Count; i-- > 0;)
            {
                if (_items[i].exist)
                {
                    foreach (DataGroup<TDataItem> g in _groups.Where(g => g.Title == _items[i].Category))
                    {
                        g.Items.Remove(_items[i]);
                    }
                    _items.RemoveAt(i);
                }
            }

            // Drops groups left empty, including any that GetData added without items.
            int count = _groups.Count;
            while (count-- > 0)
            {
                if (_groups[count].Items.Count == 0)
                    _groups.RemoveAt(count);
            }
        }

        /// <summary>
        /// During a reload, items passed here have their flag cleared, so EndReload keeps them.
        /// </summary>
        protected void NotifyItemExist(TDataItem item)
        {
            item.exist = false;
        }

        private void GetData()
        {
            lock (_lock)
            {
                if (_items == null)
                {
                    _items = new DeferrableObservableCollection<TDataItem>();
                    _groups = new ObservableCollection<DataGroup<TDataItem>>();
                }
            }
            using (_items.DeferRefresh())
            {
                BeginReload();
                GetData(_items, _groups);
                EndReload();
            }
        }

        /// <summary>
        /// The base returns default (null); subclasses that support import override this, and
        /// anything it throws is caught per file by TryImport.
        /// </summary>
        protected virtual TDataItem AddItem(string fileName, ObservableCollection<TDataItem> items, ObservableCollection<DataGroup<TDataItem>> groups)
        {
            return default(TDataItem);
        }

        /// <summary>
        /// Example: "C:\Music\Song.MP3" with isUser gives "song.mp3" followed by LinkExtension.
        /// </summary>
        protected string CreateUniqueId(string fileName, bool isUser)
        {
            string UID = Path.GetFileName(fileName).ToLowerInvariant();
            if (isUser)
                UID += DataItem.LinkExtension;
            return UID;
        }

        /// <summary>
        /// Writes, or overwrites, a text file holding the full source path and returns its path
        /// relative to the parent of folder. Example: folder "D:\Data\User" and "C:\a\b.wav" give
        /// "User\b.wav" plus LinkExtension.
        /// </summary>
        protected string CreateLinkFile(string folder, string fileName)
        {
            string linkName = Path.GetFileName(fileName) + DataItem.LinkExtension;
            string linkPath = Path.Combine(folder, linkName);
            File.WriteAllText(linkPath, fileName);
            string dataFolder = Directory.GetParent(folder).FullName;
            return linkPath.Replace(dataFolder, "").TrimStart('\\');
        }
    }
}
