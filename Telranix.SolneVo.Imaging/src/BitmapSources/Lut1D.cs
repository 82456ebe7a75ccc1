/*
 * Loads a one-dimensional lookup table from a .cube text file into 64-byte-aligned native memory
 * and evaluates it with linear interpolation. The constructor calls Load, which passes only .cube
 * paths on to LoadCube. LoadCube parses the header, calls Init on LUT_1D_SIZE to allocate the
 * table and fill it with an identity ramp, then overwrites the entries with the file's values.
 * Init adds one duplicated trailing entry so that EvaluateLinear can read index i + 1 at the top
 * of the range.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class Lut1D : DisposableObject
    {
        #region ctor

        public Lut1D(string path)
        {
            m_Data = IntPtr.Zero;
            m_Max = 1F;

            Load(path);
        }

        #endregion

        #region properties


        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        public int Size
        {
            get { return m_Size; }
        }
        public IntPtr Data
        {
            get { return m_Data; }
        }

        #endregion

        #region methods
        public void Load(string path)
        {
            // The match ignores case, and because the pattern has no start anchor, a path
            // containing spaces still matches as long as it ends in .cube.
            if (m_fileExtRegExChecker.IsMatch(path)) LoadCube(path);
            else throw (new NotSupportedException("Lut1D file format is not supported!"));
        }

        /// <summary>
        /// Assumes x lies in [0, 1] and does no bounds check. For example, with Size 33 the scale
        /// is 32.9999, so x = 1 gives i = 32 and d ≈ 0.9999 and reads pValue[33], which exists only
        /// when Init ran with extraEntry set.
        /// </summary>
        public unsafe float EvaluateLinear(float x)
        {
            x *= m_invStepSize;
            int i = (int)x;
            float d = x - (float)i;
            var pValue = (float*)m_Data;
            return pValue[i] + (pValue[i + 1] - pValue[i]) * d;
        }

        unsafe public void Init(int n, bool extraEntry)
        {
            // The upper bound keeps (n + 1) * sizeof(float) within int, so the allocation size in
            // bytes cannot overflow.
            if (n < 1 || n > int.MaxValue / sizeof(float) - 1)
                throw new ArgumentOutOfRangeException(nameof(n), "Lut1D size is out of range!");

            m_AddLastEntry = extraEntry;
            m_Size = n;
            m_Rows = m_Size + (m_AddLastEntry ? 1 : 0);
            m_invStepSize = (float)m_Size - 0.0001F;

            m_Data = (IntPtr)NativeMemory.AlignedAlloc((nuint)(m_Rows * sizeof(float)), 64);

            var pData = (float*)m_Data;
            // With n = 1 the division is 0f / 0f, so the single entry becomes NaN rather than
            // throwing.
            for (int i = 0; i < m_Size; ++i) pData[i] = (float)i / (float)(m_Size - 1);

            if (extraEntry) pData[m_Size] = pData[m_Size - 1];
        }

        unsafe public void LoadCube(string path)
        {
            string[] lines = System.IO.File.ReadAllLines(path);

            int l = 0;
            CultureInfo provider = CultureInfo.InvariantCulture;
            try
            {
                // Extract essentials
                for (; l < lines.Length; ++l) // Most .cube files start with header
                {
                    var line = lines[l];
                    if (string.IsNullOrEmpty(line) || line[0] == '#') continue; // empty line or comment line
                    if (line.StartsWith("TITLE"))
                        Title = lines[l].Substring("TITLE ".Length).Trim('"');
                    else
                    {
                        // Fields are split on single spaces, so repeated spaces yield empty
                        // fields. A line matching none of the keywords ends the header and leaves
                        // l on it as the first data row.
                        string[] split = line.Split(spaceChar);
                        if (split[0] == "LUT_1D_SIZE")
                        {
                            Init(int.Parse(split[1]), true);
                        }
                        else if (split[0] == "LUT_3D_SIZE")
                            throw new NotSupportedException("Lut3D file format is not supported!");
                        else if (split[0] == "LUT_1D_INPUT_RANGE")
                        {
                            m_Min = float.Parse(split[1], provider);
                            m_Max = float.Parse(split[2], provider);
                        }
                        else break;
                    }
                }
                // Fill the lut
                if (string.IsNullOrEmpty(Title)) Title = Path.GetFileNameWithoutExtension(path);
                var lut = (float*)m_Data;
                for (; l < lines.Length; ++l) if (!string.IsNullOrEmpty(lines[l]) && lines[l][0] != '#') break; // find first entry, skipping comments
                // Only the first column of each row is read. Fewer rows than Size throws
                // IndexOutOfRangeException, which is shown and rethrown below.
                for (int x = 0; x < m_Size; ++x) lut[x] = float.Parse(lines[l++].Split(spaceChar)[0], provider);
                if (m_AddLastEntry) lut[m_Size] = lut[m_Size - 1];
            }
            catch (Exception e)
            {
                // The message box runs before the rethrow, so the caller still receives the
                // original exception, but loading needs a context in which a message box can be
                // shown.
                MessageBox.Show(e.Message);
                throw;
            }
        }
        #endregion

        #region Data

        IntPtr m_Data;
        readonly char[] spaceChar = { ' ' };
        readonly Regex m_fileExtRegExChecker = new Regex(@"([^\s]+(\.(?i)(cube))$)");
        float m_Max;
        float m_Min;
        bool m_AddLastEntry;
        int m_Size;
        int m_Rows;
        float m_invStepSize;
        string m_Title;
        #endregion
    }
}
