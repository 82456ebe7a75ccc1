namespace System.Colorimetry
{
    /// <summary>
    /// Colour lookup table of an ICC lut tag: a grid with one dimension per input channel and
    /// m_nOutput values per grid point, the last input channel varying fastest. Values are
    /// normalized to 0..1.
    /// </summary>
    public class IccCLUT
    {
        public float[] m_pData;

        private readonly byte m_nInput;
        private readonly byte m_nOutput;
        private byte m_nPrecision;
        private readonly byte[] m_GridPoints = new byte[16];
        private int m_nNumPoints;

        /// <summary>
        /// nPrecision is the bytes per stored value (1 or 2).
        /// </summary>
        public IccCLUT(byte nInputChannels, byte nOutputChannels, byte nPrecision)
        {
            m_nInput = nInputChannels;
            m_nOutput = nOutputChannels;
            m_nPrecision = nPrecision;
        }

        /// <summary>
        /// Same number of grid points on every input dimension.
        /// </summary>
        public bool Init(byte nGridPoints, int nMaxSize, byte nBytesPerPoint)
        {
            byte[] gridPoints = new byte[16];
            for (int i = 0; i < m_nInput && i < gridPoints.Length; i++)
            {
                gridPoints[i] = nGridPoints;
            }
            return Init(gridPoints, nMaxSize, nBytesPerPoint);
        }

        /// <summary>
        /// Sets the grid points per input dimension and allocates the zeroed data. Returns false,
        /// allocating nothing, when nMaxSize is not 0 and the value count would exceed it.
        /// </summary>
        public bool Init(byte[] pGridPoints, int nMaxSize, byte nBytesPerPoint)
        {
            Array.Clear(m_GridPoints, 0, m_GridPoints.Length);
            Array.Copy(pGridPoints, m_GridPoints, Math.Min(m_nInput, pGridPoints.Length));

            long numPoints = m_nInput > 0 ? 1 : 0;
            for (int i = 0; i < m_nInput; i++)
            {
                numPoints *= m_GridPoints[i];
            }

            long nSize = numPoints * m_nOutput;
            if (nMaxSize != 0 && nSize > nMaxSize)
            {
                return false;
            }

            m_nNumPoints = (int)numPoints;
            m_nPrecision = nBytesPerPoint;
            m_pData = new float[nSize];
            return true;
        }

        /// <summary>
        /// Number of grid points (value tuples) in the table.
        /// </summary>
        public int NumPoints => m_nNumPoints;

        /// <summary>
        /// Grid points of the first input dimension, which is the size of every dimension when the
        /// grid is a cube.
        /// </summary>
        public byte GridPoints => m_GridPoints[0];

        public byte GridPoint(int index) => m_GridPoints[index];

        public byte Precision => m_nPrecision;

        public int InputChannels => m_nInput;

        public int OutputChannels => m_nOutput;
    }

    internal static class IccDoubleUtil
    {
        /// <summary>
        /// True when the value is 1 within a small tolerance.
        /// </summary>
        public static bool IsUnity(float value)
        {
            return Math.Abs(value - 1.0f) < 0.00001f;
        }
    }
}
