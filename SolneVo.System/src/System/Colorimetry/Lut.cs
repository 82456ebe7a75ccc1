using System.Windows;

namespace System.Colorimetry
{
    /// <summary>
    /// Pairs a byte array with the offset and length of the part in use.
    /// </summary>
    public struct BufferOffsetSize
    {
        public Byte[] Buffer;
        public Int32 Offset;
        public Int32 Size;

        public BufferOffsetSize(Byte[] buffer, int offset, int size, bool copyBuffer)
        {
            // Copying takes only the requested slice, so Offset becomes 0 and the struct no longer
            // shares the caller's array. Array.Copy throws if offset + size runs past the end of
            // the buffer.
            if (copyBuffer)
            {
                var tagData = new byte[size];
                Array.Copy(buffer, offset, tagData, 0, size);

                offset = 0;
                buffer = tagData;
            }

            // Without copying, Buffer is the caller's array, so later writes to that array show
            // through here.
            Buffer = buffer;
            Offset = offset;
            Size = size;
        }
    }

    /// <summary>
    /// Objet pour les transformations de couleurs (LUT)
    /// </summary>
    public class Lut
    {
        /// <summary>
        /// Lut 8-bits
        /// </summary>
        public Lut8 Lut8;
        /// <summary>
        /// Lut 16-bits
        /// </summary>
        public Lut16 Lut16;
        /// <summary>
        /// Passage AToB
        /// </summary>
        public LutAToB LutAtoB;
        /// <summary>
        /// Passage BToA
        /// </summary>
        public LutBToA LutBtoA;
    }

    /// <summary>
    /// Objet pour les transformations de couleurs (LUT 8-bits)
    /// </summary>
    public class Lut8
    {
        /// <summary>
        /// Canaux d'entrée
        /// </summary>
        public Byte InputChannels;
        /// <summary>
        /// Canaux de sortie
        /// </summary>
        public Byte OutputChannels;
        /// <summary>
        /// Points de la CLUT
        /// </summary>
        public Byte ClutPoints;
        /// <summary>
        /// E00
        /// </summary>
        public Single e00;
        /// <summary>
        /// E01
        /// </summary>
        public Single e01;
        /// <summary>
        /// E02
        /// </summary>
        public Single e02;
        /// <summary>
        /// E10
        /// </summary>
        public Single e10;
        /// <summary>
        /// E11
        /// </summary>
        public Single e11;
        /// <summary>
        /// E12
        /// </summary>
        public Single e12;
        /// <summary>
        /// E20
        /// </summary>
        public Single e20;
        /// <summary>
        /// E21
        /// </summary>
        public Single e21;
        /// <summary>
        /// E22
        /// </summary>
        public Single e22;
        /// <summary>
        /// Table d'entrée
        /// </summary>
        public Byte[][] InputTable;
        /// <summary>
        /// Table interne
        /// </summary>
        public Byte[] ClutTable;
        /// <summary>
        /// Table de sortie
        /// </summary>
        public Byte[][] OutputTable;
    }

    /// <summary>
    /// Objet pour les transformations de couleurs (LUT16)
    /// </summary>
    public class Lut16
    {
        /// <summary>
        /// Canaux d'entrée
        /// </summary>
        public Byte inputChan;
        /// <summary>
        /// Canaux de sortie
        /// </summary>
        public Byte outputChan;
        /// <summary>
        /// Points de la CLUT
        /// </summary>
        public Byte clutPoints;
        /// <summary>
        /// E00
        /// </summary>
        public Single e00;
        /// <summary>
        /// E01
        /// </summary>
        public Single e01;
        /// <summary>
        /// E02
        /// </summary>
        public Single e02;
        /// <summary>
        /// E10
        /// </summary>
        public Single e10;
        /// <summary>
        /// E11
        /// </summary>
        public Single e11;
        /// <summary>
        /// E12
        /// </summary>
        public Single e12;
        /// <summary>
        /// E20
        /// </summary>
        public Single e20;
        /// <summary>
        /// E21
        /// </summary>
        public Single e21;
        /// <summary>
        /// E22
        /// </summary>
        public Single e22;
        /// <summary>
        /// Entrées
        /// </summary>
        public UInt16 inputEnt;
        /// <summary>
        /// Sorties
        /// </summary>
        public UInt16 outputEnt;
        /// <summary>
        /// Table d'entrée
        /// </summary>
        public UInt16[][] inputTable;
        /// <summary>
        /// Table interne
        /// </summary>
        public UInt16[] clutTable;
        /// <summary>
        /// Table de sortie
        /// </summary>
        public UInt16[][] outputTable;
    }

    public class LutAToB
    {
        public byte inputChan;
        public byte outputChan;

        public bool[] AcurvesType;
        public bool[] McurvesType;
        public bool[] BcurvesType;

        public float[][] Acurves;
        public float[][] Mcurves;
        public float[][] Bcurves;

        public float[] m;

        public byte[] clutPoints;

        public byte[] clutTable8;
        public ushort[] clutTable16;

        public byte[] bytes;

        /// <summary>
        /// The type depends only on which of Acurves and Mcurves are non-null; Bcurves, m and the
        /// CLUT fields are not consulted.
        /// </summary>
        public LutAToBType GetLutType()
        {
            // With A curves the result is A_CLUT_M_Matrix_B when M curves exist and A_CLUT_B when
            // they don't. Without A curves it is M_Matrix_B when M curves exist and B when they
            // don't.
            if (Acurves != null)
            {
                if (Mcurves != null)
                {
                    return LutAToBType.A_CLUT_M_Matrix_B;
                }
                else
                {
                    return LutAToBType.A_CLUT_B;
                }
            }
            else
            {
                if (Mcurves != null)
                {
                    return LutAToBType.M_Matrix_B;
                }
                else
                {
                    return LutAToBType.B;
                }
            }
        }
    }

    public class LutBToA
    {
        public byte inputChan;
        public byte outputChan;

        public bool[] AcurvesType;
        public bool[] McurvesType;
        public bool[] BcurvesType;

        public float[][] Acurves;
        public float[][] Mcurves;
        public float[][] Bcurves;

        public float[] m;

        public byte[] clutPoints;

        public byte[] clutTable8;
        public ushort[] clutTable16;

        public byte[] bytes;
        /// <summary>
        /// This uses the same null tests as LutAToB.GetLutType, mapped to the BToA type names.
        /// </summary>
        public LutBToAType GetLutType()
        {
            // With A curves the result is B_CLUT_M_Matrix_A when M curves exist and B_CLUT_A when
            // they don't. Without A curves it is B_Matrix_M when M curves exist and B when they
            // don't.
            if (Acurves != null)
            {
                if (Mcurves != null)
                {
                    return LutBToAType.B_CLUT_M_Matrix_A;
                }
                else
                {
                    return LutBToAType.B_CLUT_A;
                }
            }
            else
            {
                if (Mcurves != null)
                {
                    return LutBToAType.B_Matrix_M;
                }
                else
                {
                    return LutBToAType.B;
                }
            }
        }
    }
}
