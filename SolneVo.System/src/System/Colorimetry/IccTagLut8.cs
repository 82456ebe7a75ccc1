using System;

namespace System.Colorimetry
{
    /// <summary>
    /// Holds a lut8 tag in the same layout as IccTagLut16. Curves always have 256 one-byte entries,
    /// and grid values are one byte each.
    /// </summary>
    public class IccTagLut8 : IccMBB
    {

        /// <summary>
        /// Relies on Parse having set Matrix_Default. XYZ input moves the input curves to the M
        /// slot and copies the parsed matrix into Matrix. Other input spaces reset Matrix_Default
        /// to identity.
        /// </summary>
        public override void SetColorSpaces(ColorSpaceSignature csInput, ColorSpaceSignature csOutput)
        {
            if (csInput == ColorSpaceSignature.XYZData)
            {
                if (CurvesM == null && IsInputMatrix)
                {
                    CurvesM = CurvesB;
                    CurvesB = new IccCurve[m_nInput];
                    for (int i = 0; i < m_nInput; i++)
                    {
                        CurvesB[i] = new IccTagCurve(0);
                    }
                    m_bUseMCurvesAsBCurves = true;
                }
                if (Matrix == null)
                {
                    // An element-wise copy, so a later identity reset of Matrix_Default cannot
                    // change Matrix.
                    IccMatrix m = new IccMatrix(false);
                    for (int i = 0; i < 9; i++)
                    {
                        m.m_e[i] = Matrix_Default.m_e[i];
                    }
                    Matrix = m;
                }
            }
            else
            {
                // Row-major index 3 * row + column; the diagonal is 1 and all other entries 0.
                Matrix_Default.m_e[3 * 0 + 0] =
                Matrix_Default.m_e[3 * 1 + 1] =
                Matrix_Default.m_e[3 * 2 + 2] = 1.0f;
                Matrix_Default.m_e[3 * 0 + 1] =
                Matrix_Default.m_e[3 * 0 + 2] =
                Matrix_Default.m_e[3 * 1 + 0] =
                Matrix_Default.m_e[3 * 1 + 2] =
                Matrix_Default.m_e[3 * 2 + 0] =
                Matrix_Default.m_e[3 * 2 + 1] = 0.0f;
            }
            base.SetColorSpaces(csInput, csOutput);
        }
        private IccMatrix Matrix_Default;

        // Functions to convert tag input bytes into structure. All fields expected
        // to be fully populated. Return a new tag object from the conversion.
        public static IccTagLut8 Parse(byte[] value, int startIndex)
        {

            UInt32 NSignature = BitConverterBE.ToUInt32(value, startIndex);
            IccTagLut8 Lut = new IccTagLut8();
            // 4-byte type signature followed by 4 reserved bytes.
            startIndex += 8; // Moving past the BaseTag type, reserved

            Lut.m_nInput = value[startIndex++];
            Lut.m_nOutput = value[startIndex++];
            byte nClutPoints = value[startIndex++];
            startIndex++;	// Moving past reserved

            // Nine s15Fixed16 numbers, 36 bytes, in row-major order.
            Lut.Matrix_Default = new IccMatrix(false);
            for (int i = 0; i < 9; i++)
            {
                Lut.Matrix_Default.m_e[i] = BitConverterBE.ToS15Fixed16Number(value, startIndex);
                startIndex += 4;
            }

            // nInputEntries and nOutputEntries must be 256 for a lut8Type
            int nInputEntries = 256;
            int nOutputEntries = 256;

            // The curves and clut data that follow must fit in the buffer
            {
                // One byte per value, so there is no factor of 2. The loop caps the product once
                // it passes nAvailable. Example: 3 inputs, 17 points, 3 outputs: 768 + 14739 + 768
                // = 16275 bytes.
                long nAvailable = (long)value.Length - startIndex;
                long nClutCount = 1;
                for (int i = 0; i < Lut.m_nInput && nClutCount <= nAvailable; i++)
                {
                    nClutCount *= nClutPoints;
                }
                long nRequired = (long)nInputEntries * Lut.m_nInput
                    + nClutCount * Lut.m_nOutput
                    + (long)nOutputEntries * Lut.m_nOutput;
                if (nRequired > nAvailable)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "lut8 data exceeds the tag buffer");
                }
            }

            // We are doing this by using TagCurve for the curves, as is appropriate based on the fact
            // that the spec doesn't fully specify the input curves. We only need to read in
            // the 8-bit values, which we do manually
            Lut.CurvesB = new IccCurve[Lut.m_nInput];
            for (int i = 0; i < Lut.m_nInput; i++)
            {
                IccTagCurve TagCurve = new IccTagCurve(nInputEntries);
                Lut.CurvesB[i] = TagCurve;
                // Scaled to 0..1: 255 gives 1.0 and 128 gives about 0.502.
                for (int j = 0; j < nInputEntries; j++)
                {
                    TagCurve.m_Curve[j] = (float)value[startIndex++] / 255.0f;
                }
            }

            Lut.CLUT = new IccCLUT(Lut.m_nInput, Lut.m_nOutput, 2);
            Lut.CLUT.Init(nClutPoints, 0, 1);
            {
                int count;
                // Must match nClutCount * m_nOutput from the size check.
                count = Lut.CLUT.NumPoints * Lut.m_nOutput;
                for (int i = 0; i < count; i++)
                {
                    Lut.CLUT.m_pData[i] = (float)value[startIndex++] / 255.0f;
                }
            }

            Lut.CurvesA = new IccCurve[Lut.m_nOutput];
            for (int i = 0; i < Lut.m_nOutput; i++)
            {
                // Sized by the literal 256, which has to stay equal to nOutputEntries.
                IccTagCurve TagCurve = new IccTagCurve(256);
                Lut.CurvesA[i] = TagCurve;
                for (int j = 0; j < nOutputEntries; j++)
                {
                    TagCurve.m_Curve[j] = (float)value[startIndex++] / 255.0f;
                }
            }

            return (Lut);
        }
    }
}
