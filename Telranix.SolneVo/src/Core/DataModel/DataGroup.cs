/*
 * Keeps a group of items under a fixed ID and title, exposing them both as an observable
 * collection and as a collection view for binding. The view is created on the first read of View
 * over the same Items collection, and that one source is reused on later reads. Title also serves
 * as the group's string form.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using Telranix.SolneVo.Core.Mvvm;

namespace Telranix.SolneVo.Core.DataModel
{
	/// <summary>
	/// Generic group data model.
	/// </summary>
	public class DataGroup<TDataItem> : NotificationObject
		where TDataItem: DataItem
	{
		private CollectionViewSource _view;

		public DataGroup(string uniqueId, string title)
		{
			_uniqueId = uniqueId;
			_title = title;
		}

		private readonly string _uniqueId;

		public string UniqueId
		{ 
			get
			{
				return _uniqueId;
			}
		}

		private readonly string _title;

		public string Title
		{
			get
			{
				return _title;
			}
		}

		private ObservableCollection<TDataItem> _items = new ObservableCollection<TDataItem>();

		public ObservableCollection<TDataItem> Items
		{
			get
			{
				return _items;
			}
		}

		public System.ComponentModel.ICollectionView View
		{
			get
			{
				// Creates a view on top of the items (if not already done)
				if (_view == null)
				{
					_view = new CollectionViewSource();
					_view.Source = Items;
				}
				// Returns the view
				return _view.View;
			}
		}

		/// <summary>
		/// Returns Title, so a group displayed without a template shows its title.
		/// </summary>
		public override string ToString()
		{
			return this.Title;
		}
	}
}
