/*
 * Reads a 16-bit lookup-table tag from a big-endian byte buffer into the shared IccMBB curve,
 * matrix and grid fields, and adjusts those fields when the colour spaces are set. Parse walks a
 * fixed layout: header, channel counts, grid size, nine fixed-point matrix entries, two table
 * lengths, then input curves, grid samples and output curves, all stored as unsigned 16-bit values
 * scaled into 0..1. The parsed matrix is kept aside in Matrix_Default, and SetColorSpaces either
 * copies it into Matrix for XYZ input or replaces it with the identity before handing on to the
 * base class.
 */
using System;

namespace System.Colorimetry
{
    public class IccTagLut16 : IccMBB
    {

        /// <summary>
        /// For XYZ input on an input-matrix instance with no M curves, the parsed input curves move
        /// into the M slot and the B slot is refilled with m_nInput curves of zero entries, with
        /// m_bUseMCurvesAsBCurves recording the swap; Matrix is filled from Matrix_Default only
        /// when no matrix is set yet.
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
                // For any other input space the kept matrix becomes the identity, stored row-major
                // with element (row, col) at 3*row+col, so the parsed values are dropped.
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
        /// <summary>
        /// Holds the nine matrix entries read by Parse; SetColorSpaces reads or overwrites it, so
        /// it relies on the instance having been built by Parse.
        /// </summary>
        private IccMatrix Matrix_Default;

        // Functions to convert tag input bytes into structure. All fields expected
        // to be fully populated. Return a new tag object from the conversion.
        public static IccTagLut16 Parse(byte[] value, int startIndex)
        {
            UInt32 NSignature = BitConverterBE.ToUInt32(value, startIndex);
            IccTagLut16 Lut = new IccTagLut16();
            startIndex += 8; // Moving past the BaseTag type, reserved

            // Channel counts and grid size are single bytes, so each lies between 0 and 255.
            Lut.m_nInput = value[startIndex++];
            Lut.m_nOutput = value[startIndex++];
            byte nClutPoints = value[startIndex++];
            startIndex++;	// Moving past reserved

            Lut.Matrix_Default = new IccMatrix(false);
            for (int i = 0; i < 9; i++)
            {
                // Each entry is a 4-byte signed fixed-point number, so the matrix takes 36 bytes.
                Lut.Matrix_Default.m_e[i] = BitConverterBE.ToS15Fixed16Number(value, startIndex);
                startIndex += 4;
            }

            int nInputEntries = (int)BitConverterBE.ToUInt16(value, startIndex);
            startIndex += 2;
            int nOutputEntries = (int)BitConverterBE.ToUInt16(value, startIndex);
            startIndex += 2;

            // The curves and clut data that follow must fit in the buffer
            {
                long nAvailable = (long)value.Length - startIndex;
                long nClutCount = 1;
                // Multiplying stops once the grid count passes the bytes left, which keeps the
                // product inside long range. Example: 3 inputs, 3 outputs, 17 grid points and
                // 256-entry tables need (256*3 + 4913*3 + 256*3)*2 = 32550 bytes.
                for (int i = 0; i < Lut.m_nInput && nClutCount <= nAvailable; i++)
                {
                    nClutCount *= nClutPoints;
                }
                long nRequired = ((long)nInputEntries * Lut.m_nInput
                    + nClutCount * Lut.m_nOutput
                    + (long)nOutputEntries * Lut.m_nOutput) * 2;
                if (nRequired > nAvailable)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "lut16 data exceeds the tag buffer");
                }
            }

            // We are doing this by using TagCurve for the curves, as is appropriate based on the fact
            // that the spec doesn't fully specify the input curves. We only need to read in
            // the 16-bit values, which we do manually
            Lut.CurvesB = new IccCurve[Lut.m_nInput];
            for (int i = 0; i < Lut.m_nInput; i++)
            {
                IccTagCurve TagCurve = new IccTagCurve(nInputEntries);
                Lut.CurvesB[i] = TagCurve;
                for (int j = 0; j < nInputEntries; j++)
                {
                    // Convert from UInt16
                    TagCurve.m_Curve[j] = (float)(BitConverterBE.ToUInt16(value, startIndex) / 65535.0f);
                    startIndex += 2;
                }
            }

            Lut.CLUT = new IccCLUT(Lut.m_nInput, Lut.m_nOutput, 2);
            // The grid gets nClutPoints per input at 2-byte precision, and NumPoints times
            // m_nOutput samples are read from it in order.
            Lut.CLUT.Init(nClutPoints, 0, 2);
            {
                int count;
                count = Lut.CLUT.NumPoints * Lut.m_nOutput;
                for (int i = 0; i < count; i++)
                {
                    // Dividing by 65535 maps 0 to 0.0 and 65535 to 1.0; 32768 becomes about
                    // 0.50001.
                    Lut.CLUT.m_pData[i] = (float)(BitConverterBE.ToUInt16(value, startIndex) / 65535.0f);
                    startIndex += 2;
                }
            }

            Lut.CurvesA = new IccCurve[Lut.m_nOutput];
            for (int i = 0; i < Lut.m_nOutput; i++)
            {
                IccTagCurve TagCurve = new IccTagCurve(nOutputEntries);
                Lut.CurvesA[i] = TagCurve;
                for (int j = 0; j < nOutputEntries; j++)
                {
                    TagCurve.m_Curve[j] = (float)(BitConverterBE.ToUInt16(value, startIndex) / 65535.0f);
                    startIndex += 2;
                }
            }

            return (Lut);
        }
    }
}
