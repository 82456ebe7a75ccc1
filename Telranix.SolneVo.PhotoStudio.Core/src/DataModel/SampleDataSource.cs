/*
 * Supplies placeholder data. A sample item type shares one frozen thumbnail and has a fixed size,
 * and a data source fills both a flat item list and its groups with generated items.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Core.DataModel
{
    public partial class SampleDataItem : DataItem
    {
        /// <summary>
        /// Loaded once from an assembly pack resource and shared by every SampleDataItem instance.
        /// </summary>
        private static readonly BitmapImage _thumbnail = new BitmapImage(UriHelper.MakePackUri("Resources/placeholder.jpg", typeof(SampleDataItem).Assembly));
        public readonly ImageLength ThumbnailSize = ImageLength.Medium;
        static SampleDataItem()
        {
            // Freezing makes the bitmap read-only, so WPF can share it across threads and
            // instances.
            _thumbnail.Freeze();
        }

        /// <summary>
        /// Every sample item reports 160x120, whatever its thumbnail is.
        /// </summary>
        public override Size Size => new Size(160, 120);
        public override BitmapSource Thumbnail => _thumbnail;
    }

    public class SampleDataSource : DataSource<SampleDataSource, SampleDataItem>
    {
        protected override void GetData(ObservableCollection<SampleDataItem> items, ObservableCollection<DataGroup<SampleDataItem>> groups)
        {
            // Five groups of nine items give 45 items. Each item goes into both the flat items
            // collection and its group.
            for (int i = 1; i <= 5; i++)
            {
                string groupId = $"Group {i}";
                var group = new DataGroup<SampleDataItem>(groupId, groupId);
                groups.Add(group);
                for (int j = 0; j < 9; j++)
                {
                    // A new GUID per item means ids differ on every load. The item name is the id
                    // plus ".jpg".
                    string id = Guid.NewGuid().ToString();

                    var item = new SampleDataItem(id, id + ".jpg") { Category = groupId };
                    items.Add(item);
                    group.Items.Add(item);
                }
            }

        }
    }
}
