/*
 * Holds a cubic RGB lookup table as a flat float array, filled as an identity table, by parsing
 * .cube text, or by reordering a CLUT. Load and InitFromClut both go through Init, which sets the
 * size, allocates the array, writes identity values and clears the cached grey test. Because of
 * that, a .cube file with too few entries keeps identity values for the rest. IsBlackAndWhite is
 * computed when first read and cached until the next Init.
 */
using System;
using System.Globalization;
using System.IO;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Three-dimensional colour table of Size x Size x Size RGB entries, stored as 32-bit floats,
    /// red varying fastest (the .cube order).
    /// </summary>
    public class Lut3D
    {
        #region ctor

        public Lut3D()
        {
        }

        /// <summary>
        /// Reads a .cube file.
        /// </summary>
        public Lut3D(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                Load(stream);
            }

            // A TITLE line in the file takes precedence over the file name.
            if (string.IsNullOrEmpty(Title))
                Title = Path.GetFileNameWithoutExtension(path);
        }

        public static Lut3D Parse(Stream stream)
        {
            var lut = new Lut3D();
            lut.Load(stream);
            return lut;
        }

        #endregion

        #region properties

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        /// <summary>
        /// Entries per axis.
        /// </summary>
        public int Size
        {
            get { return m_Size; }
        }

        public float[] Data
        {
            get { return m_Data; }
        }

        /// <summary>
        /// True when the table came from a CLUT whose connection space is Lab.
        /// </summary>
        public bool IsLab
        {
            get { return m_IsLab; }
        }

        /// <summary>
        /// True when every entry has equal red, green and blue, i.e. the table gives a grey
        /// image.
        /// </summary>
        public bool IsBlackAndWhite
        {
            get
            {
                if (m_IsBlackAndWhite == null)
                {
                    // A table with no data counts as not grey.
                    bool result = m_Data != null;
                    var p = m_Data;
                    for (int i = 0; result && i < p.Length; i += 3)
                    {
                        // The channels must agree within 1e-3 for every entry; the first mismatch
                        // ends the scan.
                        result = System.Math.Abs(p[i] - p[i + 1]) < 1e-3f && System.Math.Abs(p[i] - p[i + 2]) < 1e-3f;
                    }
                    m_IsBlackAndWhite = result;
                }
                return m_IsBlackAndWhite.Value;
            }
        }

        #endregion

        #region methods

        public void Init(int n)
        {
            if (n < 2 || n > 256)
                throw new ArgumentOutOfRangeException(nameof(n), "Lut3D size is out of range!");

            // Resets the grey cache as well, because the new data may change the answer.
            m_Size = n;
            m_IsBlackAndWhite = null;
            m_Data = new float[n * n * n * 3];

            // Identity table.
            int i = 0;
            float scale = 1f / (n - 1);
            // Red varies fastest. For n = 2 the entries are (0,0,0), (1,0,0), (0,1,0), (1,1,0),
            // and so on.
            for (int b = 0; b < n; ++b)
                for (int g = 0; g < n; ++g)
                    for (int r = 0; r < n; ++r)
                    {
                        m_Data[i++] = r * scale;
                        m_Data[i++] = g * scale;
                        m_Data[i++] = b * scale;
                    }
        }

        /// <summary>
        /// Reads a .cube text: LUT_3D_SIZE, optional TITLE and DOMAIN lines, then the entries.
        /// </summary>
        public void Load(Stream stream)
        {
            // Numbers are parsed with the invariant culture, so '.' is always the decimal
            // separator.
            CultureInfo provider = CultureInfo.InvariantCulture;
            // Disposing the reader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
            {
                string line;
                int index = 0;
                int count = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#')
                        continue;

                    if (line.StartsWith("TITLE"))
                    {
                        Title = line.Substring("TITLE".Length).Trim().Trim('"');
                        continue;
                    }

                    string[] split = line.Split(spaceChars, StringSplitOptions.RemoveEmptyEntries);
                    if (split[0] == "LUT_3D_SIZE")
                    {
                        // Entries before this line are dropped because count is still zero. A
                        // second size line starts the table over.
                        Init(int.Parse(split[1], provider));
                        count = m_Size * m_Size * m_Size;
                    }
                    else if (split[0] == "LUT_1D_SIZE")
                    {
                        throw new NotSupportedException("Lut1D file format is not supported!");
                    }
                    else if (char.IsLetter(split[0][0]))
                    {
                        // DOMAIN_MIN, DOMAIN_MAX and other keywords.
                        continue;
                    }
                    else if (index < count)
                    {
                        m_Data[index * 3] = float.Parse(split[0], provider);
                        m_Data[index * 3 + 1] = float.Parse(split[1], provider);
                        m_Data[index * 3 + 2] = float.Parse(split[2], provider);
                        // Entries beyond Size³ fail the index < count test and are ignored.
                        ++index;
                    }
                }

                // A file that never gives a 3D size throws, even if it has entries.
                if (count == 0)
                    throw new InvalidDataException("LUT_3D_SIZE not found.");
            }
        }

        public void InitFromClut(int gridPoints, ushort[] clut, bool isLab)
        {
            InitFromClut(gridPoints, i => clut[i] / 65535f, isLab);
        }

        public void InitFromClut(int gridPoints, byte[] clut, bool isLab)
        {
            InitFromClut(gridPoints, i => clut[i] / 255f, isLab);
        }

        public void InitFromClut(int gridPoints, float[] clut, bool isLab)
        {
            InitFromClut(gridPoints, i => clut[i], isLab);
        }

        /// <summary>
        /// An ICC CLUT has its first input channel varying slowest; it is turned around into the
        /// table's red-fastest order. Integer values are scaled to 0..1.
        /// </summary>
        private void InitFromClut(int gridPoints, Func<int, float> value, bool isLab)
        {
            // The CLUT must hold at least gridPoints³ × 3 values, read as three per entry.
            Init(gridPoints);
            m_IsLab = isLab;

            int n = gridPoints;
            int p = 0;
            for (int c = 0; c < n; ++c)
                for (int b = 0; b < n; ++b)
                    for (int a = 0; a < n; ++a)
                    {
                        // In the source, the first input varies slowest. For n = 2, destination
                        // entry 1 (a = 1) reads source offset ((1·2 + 0)·2 + 0)·3 = 12, which is
                        // entry 4.
                        int source = ((a * n + b) * n + c) * 3;
                        m_Data[p++] = value(source);
                        m_Data[p++] = value(source + 1);
                        m_Data[p++] = value(source + 2);
                    }
        }

        #endregion

        #region Data

        float[] m_Data;
        static readonly char[] spaceChars = { ' ', '\t' };
        int m_Size;
        bool m_IsLab;
        /// <summary>
        /// Null means not computed since the last Init.
        /// </summary>
        bool? m_IsBlackAndWhite;
        string m_Title;

        #endregion
    }
}
