using System;

namespace System.Colorimetry
{
    // LutBtoA tag, read with the same layout as the LutAtoB tag.
    public class IccTagLutBtoA : IccTagLutAtoB
    {
        public IccTagLutBtoA()
            : base()
        {
            // This flag is the only difference from IccTagLutAtoB. It sets which channel count the
            // curve sets in Parse use, through IsInputB and IsInputMatrix.
            m_bInputMatrix = true;
        }
    }  // class IccTagLutBtoA : IccTagLutAtoB

    /// <summary>
    /// Every element (B curves, matrix, M curves, grid, A curves) is optional. Each has its own
    /// offset from the start of the tag, so the order of the blocks in the buffer does not matter.
    /// </summary>
    public class IccTagLutAtoB : IccMBB
    {
        public IccTagLutAtoB()
            : base()
        {
            m_bInputMatrix = false;
        }

        // Functions to convert tag input bytes into structure. All fields expected
        // to be fully populated. Return a new tag object from the conversion.
        public static IccTagLutAtoB Parse(byte[] value, int startIndex)
        {
            UInt32 nTg = BitConverterBE.ToUInt32(value, startIndex);
            IccTagLutAtoB Lut = new IccTagLutAtoB();

            // Input and output channels
            Lut.m_nInput = value[startIndex + 8];
            Lut.m_nOutput = value[startIndex + 9];

            // Offsets 10-11 are reserved

            // For each element, offset by 0 if not present, else offset by base of tag
            uint uiOffsetToBCurves = BitConverterBE.ToUInt32(value, startIndex + 12);
            uint uiOffsetToMatrix = BitConverterBE.ToUInt32(value, startIndex + 16);
            uint uiOffsetToMCurves = BitConverterBE.ToUInt32(value, startIndex + 20);
            uint uiOffsetToCLUT = BitConverterBE.ToUInt32(value, startIndex + 24);
            uint uiOffsetToACurves = BitConverterBE.ToUInt32(value, startIndex + 28);

            // A zero offset leaves CurvesB null.
            if (uiOffsetToBCurves != 0)
            {
                // The number of B curves follows IsInputB; the A curves take the other count.
                int nCurves = (Lut.IsInputB) ? Lut.m_nInput : Lut.m_nOutput;
                Lut.CurvesB = new IccCurve[nCurves];

                // Index into value from start of B-curves
                int nCurveIndex = startIndex + (int)uiOffsetToBCurves;

                for (int i = 0; i < nCurves; i++)
                {
                    int Offset;

                    // Each curve is a full tag with its own signature. Only curv and para are
                    // accepted; any other signature throws and aborts the whole parse.
                    ProfileType TagSignature = (ProfileType)BitConverterBE.ToUInt32(value, nCurveIndex);
                    if (TagSignature == ProfileType.Curve)
                    {
                        Lut.CurvesB[i] = IccTagCurve.Parse(value, nCurveIndex, out Offset);
                    }
                    else if (TagSignature == ProfileType.ParametricCurve)
                    {
                        Lut.CurvesB[i] = IccTagParametricCurve.Parse(value, nCurveIndex, out Offset);
                    }
                    else
                    {
                        throw new NotImplementedException("\"B\" curves[" + i.ToString() + "] sig = " + TagSignature.ToString());
                    }

                    // Bump index & round up to next multiple of 4
                    Offset = (Offset + 3) / 4 * 4;
                    // Example: a 14-byte curve becomes (14 + 3) / 4 * 4 = 16 bytes.
                    nCurveIndex += Offset;
                }
            }

            if (uiOffsetToMatrix != 0)
            {
                int nMatrixIndex = startIndex + (int)uiOffsetToMatrix;
                Lut.Matrix = new IccMatrix(true);
                // Twelve s15Fixed16 numbers (48 bytes): the nine matrix entries, then three
                // offsets.
                for (int i = 0; i < 12; i++)
                {
                    Lut.Matrix.m_e[i] = BitConverterBE.ToS15Fixed16Number(value, nMatrixIndex);
                    nMatrixIndex += 4;
                }
            }

            if (uiOffsetToMCurves != 0)
            {
                // The number of M curves follows IsInputMatrix.
                int nCurves = (Lut.IsInputMatrix) ? Lut.m_nInput : Lut.m_nOutput;
                Lut.CurvesM = new IccCurve[nCurves];

                // Index into value from start of M-curves
                int nCurveIndex = startIndex + (int)uiOffsetToMCurves;

                for (int i = 0; i < nCurves; i++)
                {
                    int Offset;
                    ProfileType TagSignature = (ProfileType)BitConverterBE.ToUInt32(value, nCurveIndex);
                    if (TagSignature == ProfileType.Curve)
                    {
                        Lut.CurvesM[i] = IccTagCurve.Parse(value, nCurveIndex, out Offset);
                    }
                    else if (TagSignature == ProfileType.ParametricCurve)
                    {
                        Lut.CurvesM[i] = IccTagParametricCurve.Parse(value, nCurveIndex, out Offset);
                    }
                    else
                    {
                        throw new NotImplementedException("\"M\" curves[" + i.ToString() + "] sig = " + TagSignature.ToString());
                    }

                    // Bump index & round up to next multiple of 4
                    Offset = (Offset + 3) / 4 * 4;
                    nCurveIndex += Offset;
                }
            }

            if (uiOffsetToCLUT != 0)
            {
                Lut.CLUT = new IccCLUT(Lut.m_nInput, Lut.m_nOutput, 2);

                // Find start of Clut
                int nCLUTIndex = startIndex + (int)uiOffsetToCLUT;

                // Read number of clut points
                byte[] GridPoints = new byte[16];

                // One grid-point byte for each of 16 possible input channels. Only the first
                // m_nInput are used in the size check.
                for (int i = 0; i < 16; i++)
                {
                    GridPoints[i] = value[nCLUTIndex++];
                }

                // Precision
                byte Byte8;
                // A value of 1 means 8-bit entries; any other value is read as 16-bit.
                Byte8 = value[nCLUTIndex++];

                // The clut values must fit in the buffer
                {
                    // The + 3 accounts for the reserved bytes that are skipped only after Init.
                    // Example: 4 inputs at 9 points, 3 outputs, 16-bit: 6561 * 3 * 2 = 39366
                    // bytes.
                    long nAvailable = (long)value.Length - (nCLUTIndex + 3);
                    long nPoints = 1;
                    for (int i = 0; i < Lut.m_nInput && i < GridPoints.Length && nPoints <= nAvailable; i++)
                    {
                        nPoints *= GridPoints[i];
                    }
                    long nRequired = nPoints * Lut.m_nOutput * ((Byte8 == 1) ? 1 : 2);
                    if (nRequired > nAvailable)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "clut data exceeds the tag buffer");
                    }
                }

                // Set up the clut, point data initialised to zero.
                Lut.CLUT.Init(GridPoints, 0, Byte8);

                // Move past the reserved bytes after the precision byte
                nCLUTIndex += 3;

                // Read in the clut values
                // Total count is points * output channels
                int nCount;
                // Must match nPoints * m_nOutput from the size check.
                nCount = Lut.CLUT.NumPoints * Lut.m_nOutput;

                if (Byte8 == 1)
                {
                    for (int i = 0; i < nCount; i++)
                    {
                        Lut.CLUT.m_pData[i] = (float)value[nCLUTIndex++] / 255.0f;
                    }
                }
                else
                {
                    for (int i = 0; i < nCount; i++)
                    {
                        Lut.CLUT.m_pData[i] = (float)BitConverterBE.ToUInt16(value, nCLUTIndex) / 65535.0f;
                        nCLUTIndex += 2;
                    }
                }
            }

            if (uiOffsetToACurves != 0)
            {
                // The A curves take whichever channel count the B curves did not.
                int nCurves = (!Lut.IsInputB) ? Lut.m_nInput : Lut.m_nOutput;
                Lut.CurvesA = new IccCurve[nCurves];

                // Index into value from start of A-curves
                int nCurveIndex = startIndex + (int)uiOffsetToACurves;

                for (int i = 0; i < nCurves; i++)
                {
                    int Offset;
                    ProfileType TagSignature = (ProfileType)BitConverterBE.ToUInt32(value, nCurveIndex);
                    if (TagSignature == ProfileType.Curve)
                    {
                        Lut.CurvesA[i] = IccTagCurve.Parse(value, nCurveIndex, out Offset);
                    }
                    else if (TagSignature == ProfileType.ParametricCurve)
                    {
                        Lut.CurvesA[i] = IccTagParametricCurve.Parse(value, nCurveIndex, out Offset);
                    }
                    else
                    {
                        throw new NotImplementedException("\"A\" curves[" + i.ToString() + "] sig = " + TagSignature.ToString());
                    }

                    // Bump index & round up to next multiple of 4
                    Offset = (Offset + 3) / 4 * 4;
                    nCurveIndex += Offset;
                }
            }

            return Lut;
        }
    }
}
