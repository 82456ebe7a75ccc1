using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Telranix.SolneVo.Core.DataModel
{
	/// <summary>
	/// Base class for any data source
	/// </summary>
	public abstract class DataSourceBase<TDataItem> : IDataSource
		where TDataItem: DataEntry
	{
		public static string ZipExtension = ".pkg";
		public static string LinkExtension = ".link";

		private DeferrableObservableCollection<TDataItem> _items;

		protected DataSourceBase()
		{
			_items = new DeferrableObservableCollection<TDataItem>();
		}

		/// <summary>
		/// Add an item that is defined in a Zip archive
		/// </summary>
		/// <param name="archive">Archive</param>
		/// <param name="relativePath">Path relative to the archive without its leading folder</param>
		/// <returns>DataEntry object</returns>
		protected abstract TDataItem AddZipItemCore(ZipArchive archive, string relativePath);

		protected abstract IEnumerable<string> SearchFolders { get; }

		public ReadOnlyObservableCollection<TDataItem> Items
		{
			get
			{
				// Create a default collection if the items wasn't already initialized
				if (_items == null)
				{
					_items = new DeferrableObservableCollection<TDataItem>();
					Refresh(false);
				}
				return new ReadOnlyObservableCollection<TDataItem>(_items);
			}
		}

		/// <summary>
		/// Refresh the items
		/// All the possible paths are searched for zip files and folders
		/// </summary>
		/// <param name="force">If true, all items are removed first and recreated. Otherwise, only new items are added to the collection.</param>
		public void Refresh(bool force)
		{
			// Changes are batched so views refresh once after the whole pass rather than per add,
			// replace or remove.
			using (_items.DeferRefresh())
			{
				// Inform the collection that all items are new
				MarkAll();

				// Gather all the files and folders
				foreach (string folder in SearchFolders)
				{
					// Only archives directly in each search folder are read; subfolders are not
					// searched for them.
					string[] zipFiles = Directory.GetFiles(folder, "*" + ZipExtension);

					foreach (string zipPath in zipFiles)
					{
						// The final false lets the archive dispose the file stream, closing the
						// file when the using block ends.
						using (ZipArchive archive = new ZipArchive(new FileStream(zipPath, FileMode.Open, FileAccess.Read), ZipArchiveMode.Read, false))
						{
							foreach (ZipArchiveEntry zipItem in archive.Entries)
							{
								// Is it a leaf item?
								int pos = zipItem.FullName.IndexOf('/');
								// Entries at the archive root are skipped; only paths of the form
								// "top/name" are taken.
								if (pos != -1)
								{
									string archivePath = zipItem.FullName.Substring(pos + 1, zipItem.FullName.Length - (pos + 1));
									// "top/a/b" is skipped, and "top/" gives an empty name, which
									// is passed on.
									if (archivePath.IndexOf('/') == -1)
									{
										// We found a leaf item
										string item = archivePath;
										// Is it an existing item?
										int index;
										// The entry name is used as the unique ID, so the same
										// name in two archives maps to one item and the later one
										// wins.
										TDataItem existingDataItem = GetItem(item, out index);
										// Without force an existing item is kept and just
										// unmarked; with force it is rebuilt in place at the same
										// index.
										if (existingDataItem != null && !force)
										{
											// Mark it as an existing one
											existingDataItem.IsDeleted = false;
										}
										else
										{
											// Create a data item
											TDataItem dataItem = AddZipItemCore(archive, archivePath);
											// Add it to or replace it in the view
											if (index == -1)
												_items.Add(dataItem);
											else
												_items[index] = dataItem;
										}
									}
								}
							}
						}
					}

					foreach (string path in Directory.GetDirectories(folder))
					{
						string folderName = Path.GetFileName(path);

						// The file system isn't supported yet
					}
				}

				// Check deleted items
				RefreshCore(force);

				// Delete the ones that are marked as deleted
				CleanCollection();
			}
		}

		/// <summary>
		/// Called by Refresh() for items supplied by custom data sources
		/// </summary>
		protected virtual void RefreshCore(bool force)
		{
			return;
		}

		/// <summary>
		/// Marks all the items as deleted
		/// </summary>
		private void MarkAll()
		{
			foreach (var item in _items)
				item.IsDeleted = true;
		}

		/// <summary>
		/// Clean the collection by removing items that are marked as deleted
		/// </summary>
		private void CleanCollection()
		{
			// Walking backwards keeps the remaining indices valid while removing.
			int i = _items.Count;
			while (i-- > 0)
			{
				if (_items[i].IsDeleted)
					_items.RemoveAt(i);
			}
		}

		#region IDataSource

		DataEntry IDataSource.GetItem(string uniqueId)
		{
			return _items.FirstOrDefault(i => i.UniqueId == uniqueId);
		}

		/// <summary>
		/// Get an item using its unique ID
		/// </summary>
		public TDataItem GetItem(string uniqueId)
		{
			return _items.FirstOrDefault(i => i.UniqueId == uniqueId);
		}

		/// <summary>
		/// Index is -1 when the ID is not found, which Refresh uses to choose between add and
		/// replace.
		/// </summary>
		private TDataItem GetItem(string uniqueId, out int index)
		{
			for (index = 0; index < _items.Count; index++)
			{
				if (_items[index].UniqueId == uniqueId)
					return _items[index];
			}
			index = -1;
			return null;
		}

		public bool Exists(string uniqueId)
		{
			return GetItem(uniqueId) != null;
		}

		#endregion
	}
}
