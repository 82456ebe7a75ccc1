/*
 * Plain data holder implementing IDataItem: every member is a settable auto-property with no
 * validation, so unset values keep the language defaults, such as null strings and zero Priority.
 */
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Core.Enums;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
	public class DataItem : IDataItem
	{
		public string UniqueId { get; set; }
		public string Title { get; set; }
		public BitmapSource Thumbnail { get; set; }
		public int Priority { get; set; }
		public string Category { get; set; }
		public bool HasMenu { get; set; }
		public bool CanAddNew { get; set; }
		public string Description { get; set; }
		public DataItemState State { get; set; }
	}
}
