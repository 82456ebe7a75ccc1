/*
 * Defines three array-shaped EXIF structures. OECF_SFR and CFAPattern only hold a column count, a
 * row count and flat arrays. DeviceSettings can also pack itself into a WPF "xmpstruct"
 * BitmapMetadata block. Nothing checks that an array's length matches Columns × Rows.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
    /// <summary>
    /// Names and Values are separate arrays, and nothing ties their lengths to each other.
    /// </summary>
    public class OECF_SFR : IXmpStructure
	{
        private int columns;
        private int rows;
        private string[] names;
        private Rational[] values;

        public int Columns
        {
            get { return columns; }
            set { columns = value; }
        }
        public int Rows
        {
            get { return rows; }
            set { rows = value; }
        }
        public string[] Names
        {
            get { return names; }
            set { names = value; }
        }
        public Rational[] Values
        {
            get { return values; }
            set { values = value; }
        }
	}

    public class CFAPattern : IXmpStructure
    {
        private int columns;
        private int rows;
        private Rational[] values;

        public int Columns
        {
            get { return columns; }
            set { columns = value; }
        }
        public int Rows
        {
            get { return rows; }
            set { rows = value; }
        }
        public Rational[] Values
        {
            get { return values; }
            set { values = value; }
        }
    }

    /// <summary>
    /// Of the three types here, only this one also implements IXmpObject and offers GetValue.
    /// </summary>
    public class DeviceSettings : IXmpStructure, IXmpObject
    {
        private int columns;
        private int rows;
        private string[] settings;

        public int Columns {
            get { return columns; }
            set { columns = value; }
        }

        public int Rows
        {
            get { return rows; }
            set { rows = value; }
        }

        public string[] Settings {
            get { return settings; }
            set { settings = value; }
        }

        public object GetValue()
        {
            string queryBase = "/exif:";

            BitmapMetadata metadata = new BitmapMetadata("xmpstruct");
            // Columns and Rows are always written as text, even when they are zero.
            metadata.SetQueryIfNotNullOrEmpty(queryBase + "Columns", Columns.ToString());
            metadata.SetQueryIfNotNullOrEmpty(queryBase + "Rows", Rows.ToString());
            // A null or empty Settings array adds no Settings entry at all, rather than an empty
            // sequence.
            if (Settings != null && Settings.Length > 0)
            {
                BitmapMetadata seq = new BitmapMetadata("xmpseq");
                for (int i = 0; i < Settings.Length; i++)
                {
                    // The index equals the array position, so three settings go to /{ulong=0},
                    // /{ulong=1} and /{ulong=2}.
                    seq.SetQueryIfNotNullOrEmpty("/{ulong=" + i + "}", Settings[i]);
                }
                // The nested "xmpseq" block is attached with SetQuery itself, not with the string
                // helper.
                metadata.SetQuery(queryBase + "Settings", seq);
            }

            // Returns null only when no entry was written.
            if (!metadata.Any())
            {
                return null;
            }

            return metadata;
        }
    }
}
