/*
 * Holds five flash fields and, through GetValue, packs them into a WPF BitmapMetadata block of
 * format "xmpstruct" whose entries sit under the exif prefix.
 */
namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	using System.Linq;
	using System.Windows.Media.Imaging;

	public class XmpFlash : IXmpStructure
	{
        private bool fired;
        private int returnValue;
        private int mode;
        private bool function;
        private bool redEyeMode;

        public bool Fired
        {
            get { return fired; }
            set { fired = value; }
        }
        public int Return
        {
            get { return returnValue; }
            set { returnValue = value; }
        }
        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public bool Function
        {
            get { return function; }
            set { function = value; }
        }
        public bool RedEyeMode
        {
            get { return redEyeMode; }
            set { redEyeMode = value; }
        }

        /// <summary>
        /// The booleans are written as "True" or "False" and the ints as their ToString text. This
        /// means every one of the five values passed in is a non-empty string.
        /// </summary>
        public object GetValue()
		{
			string queryBase = "/exif:";

            BitmapMetadata metadata = new BitmapMetadata("xmpstruct");
			metadata.SetQueryIfNotNullOrEmpty(queryBase + "Fired", Fired ? "True" : "False");
			metadata.SetQueryIfNotNullOrEmpty(queryBase + "Return", Return.ToString());
			metadata.SetQueryIfNotNullOrEmpty(queryBase + "Mode", Mode.ToString());
			metadata.SetQueryIfNotNullOrEmpty(queryBase + "Function", Function ? "True" : "False");
			metadata.SetQueryIfNotNullOrEmpty(queryBase + "RedEyeMode", RedEyeMode ? "True" : "False");

			// Any() is the LINQ call over the query names that BitmapMetadata enumerates. The
			// method returns null only when the block ends up with no entries.
			if (!metadata.Any())
			{
				return null;
			}

			return metadata;
		}
	}
}
