using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel {
    // <summary>
    //     Common class for DataItem
    // </summary>
    public class DataItemEdit: DataItem {

        // <summary>
        //     The title is the unique id, as for the other items of this module.
        // </summary>
        public DataItemEdit(string uniqueId, string fileName, string category, int priority): base(uniqueId, fileName, uniqueId) {
            Category = category;
            Priority = priority;
        }

        [HandleProcessCorruptedStateExceptions]
        public IppMemoryBitmap RenderSource(BitmapSource source) {
            // Any failure building or freezing the bitmap yields null, so callers must check for
            // null.
            try {
				IppMemoryBitmap ippMemoryBitmap = new IppMemoryBitmap(source);
				// Frozen, the bitmap can be read from threads other than the one that made it.
				ippMemoryBitmap.Freeze();
                return ippMemoryBitmap;
            }
            catch(Exception) {
                return null;
            }
        }

    }
}
