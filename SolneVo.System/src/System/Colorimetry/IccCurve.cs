/*
 * Models one-channel tone curves read from ICC profile data. A base class provides a shared
 * inverse lookup, with two variants: a sampled or single-gamma table, and a parametric function.
 * Each variant's static Parse reads big-endian tag bytes from a given offset and reports how many
 * bytes it consumed; Apply then maps a 0 to 1 input to an output. Find runs the mapping backwards
 * by repeatedly calling the variant's Apply, so the inverse is only as good as that forward
 * function. IsIdentity and the text dump methods let callers skip a curve or print it.
 */
using System;

namespace System.Colorimetry
{
    /// <summary>
    /// Manage ICC v2 curve as tRC curve in RGB profiles
    /// </summary>
    public abstract class IccCurve
    {
        protected IccCurve() { }

        /// <summary>
        /// Apply curve to the value
        /// </summary>
        /// <param name="v">(0 to 1) value to remap</param>
        /// <returns>Mapped value</returns>
        public abstract float Apply(float v);

        /// <summary>
        /// Determine if the curve has no effect
        /// </summary>
        public virtual bool IsIdentity()
        {
            // Subclasses that do not override this are never reported as identity, so callers
            // always apply them.
            return false;
        }

        /// <summary>
        /// Create a curve description with proper curve syntax
        /// </summary>
        /// <param name="name">Curve name</param>
        public virtual string DumpLut(string name, ColorSpaceSignature csSig, int nIndex)
        {
            // Subclasses without their own dump produce an empty description.
            return "";
        }

        /// <summary>
        /// Convert value with PCS mapping to one Luminance
        /// </summary>
        /// <param name="v">Value to find in the mapping</param>
        /// <returns>Corresponding luminance value</returns>
        public float Find(float v)
        {
            // Inverts the curve by searching inputs 0 to 1 for the input whose Apply output
            // matches v, starting from the outputs at both ends as the bracket.
            return Find(v, 0, Apply(0), 1.0f, Apply(1));
        }

        /// <summary>
        /// Find a Luminance to match the value using  curve 
        /// </summary>
        /// <param name="p0">Min Luminance</param>
        /// <param name="v0">Value with 0 luminance</param>
        /// <param name="p1">Max luminance</param>
        /// <param name="v1">Value with 100 luminance</param> 
        /// <param name="v">Value to find in the mapping</param>
        /// <returns>Corresponding luminance value</returns>
        protected float Find(float v, float p0, float v0, float p1, float v1)
        {
            // Values at or below the bracket's low output return its low input, and values at or
            // above the high output return its high input, so values outside the curve's range are
            // clamped rather than searched.
            if (v <= v0) return p0;
            if (v >= v1) return p1;

            // Stops once the input interval is no wider than 0.00001 and returns whichever end has
            // the closer output; starting from width 1, this takes at most 17 halvings.
            if (p1 - p0 <= 0.00001)
            {
                float d0 = Math.Abs(v - v0);
                float d1 = Math.Abs(v1 - v);
                if (d0 < d1)
                    return p0;
                else
                    return p1;
            }

            // Evaluates the midpoint and keeps the half whose output bracket holds v, which
            // assumes Apply rises with its input. For a gamma 2 curve, Find(0.25) tests input 0.5
            // and gets output 0.25, so it keeps [0, 0.5]. In the next call 0.25 equals the high
            // output, so it returns 0.5.
            float pMid = (p0 + p1) / 2;
            float vMid = Apply(pMid);
            if (v <= vMid) return Find(v, p0, v0, pMid, vMid);
            else return Find(v, pMid, vMid, p1, v1);
        }
    };

    /// <summary>
    /// Manage ICC v2 curve as tRC curve in RGB profiles
    /// </summary>
    public class IccTagCurve : IccCurve
    {
        /// <summary>
        /// Holds one of three things: no entry (identity), one entry encoding a gamma, or sampled
        /// outputs scaled to 0 to 1 and spaced evenly over the input range.
        /// </summary>
        public float[] m_Curve;
        int m_CurveSize = 0;
        /// <summary>
        /// Size minus one, the number of intervals between samples, used to scale an input into a
        /// sample index.
        /// </summary>
        int m_CurveSizem1 = 0;

        public IccTagCurve(int size)
        {
            m_CurveSize = size;
            m_Curve = new float[size];
            m_CurveSizem1 = size - 1;
        }

        /// <summary>
        /// Determine if the curve has no effect
        /// </summary>
        public override bool IsIdentity()
        {
            if (m_CurveSize == 0) return true; // effectively null curve
            if (m_CurveSize == 1) // gamma curve, check gamma = 1
                return IccDoubleUtil.IsUnity(m_Curve[0] * 0xffff / (float)0x100);
            // check sampled curve
            for (int i = 0; i < m_CurveSize; i++)
                if (Math.Abs(m_Curve[i] - i / (float)m_CurveSizem1) > 0.0000001f)
                    return false;
            // Reached only when each sample lies within 0.0000001 of i / (size - 1); for 3 samples
            // that means 0, 0.5 and 1.
            return true;
        }

        /// <summary>
        /// Apply curve to the value
        /// </summary>
        /// <param name="v">(0 to 1) value to remap</param>
        /// <returns>Mapped value</returns>
        public override float Apply(float v)
        {
            // Clamps the input to 0 to 1 before indexing, so out-of-range inputs read the first or
            // last sample rather than past the array.
            v = v < 0 ? 0 : v > 1 ? 1 : v;
            if (m_CurveSize == 0)
                return v;
            // Lower sample index; with a one-entry table the scale is zero, so this stays 0 and is
            // not used.
            int i = (int)(v * m_CurveSizem1);
            float v1;
            if (m_CurveSize == 1)
            {
                // A raw entry of 512 decodes to exponent 2 here, so input 0.5 maps to 0.25.
                v1 = (float)(m_Curve[0] * 0xffff / (double)0x100);
                return (float)Math.Pow(v, v1);
            }
            else
            {
                // Input 1 lands exactly on the last sample; returning it directly avoids reading
                // index i + 1 past the end.
                if (i == m_CurveSizem1) return m_Curve[i];
                // Interpolates linearly between neighbours: with 5 samples and v = 0.6, i = 2 and
                // d = 0.4, giving m_Curve[2] + 0.4 * (m_Curve[3] - m_Curve[2]).
                float d = v * m_CurveSizem1 - i;
                float p = m_Curve[i];
                v1 = p + (m_Curve[i + 1] - p) * d;
                // Caps the interpolated output at 1; there is no lower cap.
                if (v1 > 1.0)
                    v1 = 1.0f;
                return v1;
            }
        }

        /// <summary>
        /// Reads a curve tag at startIndex: a 12-byte header with the entry count at offset 8, then
        /// that many big-endian 16-bit entries. bytesRead is 12 plus 2 per entry read.
        /// </summary>
        public static IccTagCurve Parse(byte[] value, int startIndex, out int bytesRead)
        {
            BitConverterBE.ToUInt32(value, startIndex);
            uint entryCount = BitConverterBE.ToUInt32(value, startIndex + 8);
            // Checks the count against the bytes after the header using 64-bit arithmetic, so a
            // huge count cannot overflow. For example, a 20-byte buffer at offset 0 leaves 8
            // bytes, so a count of 5 (10 bytes) throws.
            if ((long)entryCount * 2 > (long)value.Length - startIndex - 12)
                throw new ArgumentOutOfRangeException(nameof(value), "Curve entry count exceeds the available data.");
            int nbe = (int)entryCount;

            IccTagCurve heCurve = new IccTagCurve(nbe);

            bytesRead = 12;

            if (nbe > 0)
            {
                if (nbe == 1)
                {
                    bytesRead += 2;
                    // Stored like the sampled entries (raw / 0xffff); Apply and IsIdentity
                    // scale it back by 0xffff / 0x100 to the u8Fixed8 gamma.
                    heCurve.m_Curve[0] = BitConverterBE.ToUInt16(value, startIndex + 12) / (float)0xffff;
                }
                else
                {
                    for (int i = 0; i < nbe; i++)
                    {
                        // Each raw entry is divided by 0xffff, so 0 maps to 0 and 0xffff maps to
                        // 1.
                        heCurve.m_Curve[i] = BitConverterBE.ToUInt16(value, startIndex + 12 + i * 2) / (float)0xffff;
                        bytesRead += 2;
                    }
                }
            }

            return heCurve;
        }

        /// <summary>
        /// Create a curve description with proper curve syntax
        /// </summary>
        /// <param name="name">Curve name</param>
        public override string DumpLut(string name, ColorSpaceSignature csSig, int nIndex)
        {
            System.Text.StringBuilder builder = new();

            if (m_CurveSize == 0) // identity
            {
                builder.AppendLine($"BEGIN_CURVE {name}");
                builder.AppendLine("Y = X");
            }
            else if (m_CurveSize == 1) // gamma
            {
                // Gamma correction
                float value = (float)(m_Curve[0] * (double)0x100);
                builder.AppendLine($"BEGIN_CURVE {name}");
                builder.AppendLine($"Y = X ^ {value}");
            }
            else // Sampled curve
            {
                // Writes a sampled table as a one-input, one-output table followed by one line per
                // sample.
                builder.AppendLine($"BEGIN_LUT {name} 1 1");
                builder.AppendLine($"IN OUT");
                for (int i = 0; i < m_CurveSize; i++)
                {
                    // Input positions are evenly spaced: a 3-entry table lists x = 0, 0.5 and 1.
                    float x = (float)i / (float)(m_CurveSize - 1);
                    float y = m_Curve[i];
                    builder.AppendLine($"{x} {y}");
                }
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Defines a curve by an ICC parametric function type and its parameters instead of a table; an
    /// unknown type code gets no parameters and behaves as identity.
    /// </summary>
    public class IccTagParametricCurve : IccCurve
    {
        /// <summary>
        /// Read from the tag as a 16-bit code; codes outside the five known types fall through to
        /// identity behaviour in Apply and IsIdentity.
        /// </summary>
        private ushort m_FunctionType;
        private ushort m_NbParams;
        /// <summary>
        /// Sized by SetFunctionType, and null when the type has no parameters, including the
        /// identity state set by the constructor.
        /// </summary>
        private float[] m_Params;

        public IccTagParametricCurve()
        {
            m_FunctionType = (ushort)FunctionTypeEnum.Identity;
        }

        /// <summary>
        /// Sets the parameter count for the code (1, 3, 4, 5 or 7 for the five known types,
        /// otherwise 0) and allocates a fresh parameter array, discarding any previous values; it
        /// returns true for every code.
        /// </summary>
        bool SetFunctionType(ushort functionType)
        {
            switch (functionType)
            {
                case (ushort)FunctionTypeEnum.Gamma:
                    m_NbParams = 1;
                    break;
                case (ushort)FunctionTypeEnum.H1:
                    m_NbParams = 3;
                    break;
                case (ushort)FunctionTypeEnum.H2:
                    m_NbParams = 4;
                    break;
                case (ushort)FunctionTypeEnum.H3:
                    m_NbParams = 5;
                    break;
                case (ushort)FunctionTypeEnum.H4:
                    m_NbParams = 7;
                    break;
                default:
                    m_NbParams = 0;
                    break;
            }
            m_FunctionType = functionType;
            m_Params = m_NbParams > 0 ? new float[m_NbParams] : null;
            return true;
        }

        /// <summary>
        /// Parses a parametric tag: the function type at offset 8, then one signed 15.16
        /// fixed-point value per parameter from offset 12. bytesRead is therefore 12 + 4 *
        /// parameter count, or 24 for a 3-parameter type.
        /// </summary>
        public static IccTagParametricCurve Parse(byte[] value, int startIndex, out int bytesRead)
        {
            BitConverterBE.ToUInt32(value, startIndex);
            IccTagParametricCurve curve = new();
            curve.SetFunctionType(BitConverterBE.ToUInt16(value, startIndex + 8));

            bytesRead = 12;

            if (curve.m_NbParams > 0)
            {
                for (int i = 0; i < curve.m_NbParams; i++)
                {
                    curve.m_Params[i] = BitConverterBE.ToS15Fixed16Number(value, startIndex + 12 + i * 4);
                    bytesRead += 4;
                }
            }

            return curve;
        }

        /// <summary>
        /// Determine if the curve has no effect
        /// </summary>
        public override bool IsIdentity()
        {
            // Only the gamma type can be identity, when its exponent is one; the other known types
            // are never treated as identity, whatever their parameters.
            switch (m_FunctionType)
            {
                case (int)FunctionTypeEnum.Gamma:
                    // Gamma function with Gamma = 1
                    return m_Params[0].IsOne();
                case (int)FunctionTypeEnum.H1:
                case (int)FunctionTypeEnum.H2:
                case (int)FunctionTypeEnum.H3:
                case (int)FunctionTypeEnum.H4:
                    return false;
            }

            // defined as identity function
            return true;
        }

        /// <summary>
        /// Apply curve to the value
        /// </summary>
        /// <param name="X">(0 to 1) value to remap</param>
        /// <returns>Mapped value</returns>
        public override float Apply(float X)
        {
            double a, b;
            switch (m_FunctionType)
            {
                case (int)FunctionTypeEnum.Gamma:
                    return (float)Math.Pow(X, m_Params[0]);
                case (int)FunctionTypeEnum.H1:
                    a = m_Params[1];
                    b = m_Params[2];
                    // Below the input where a * X + b reaches zero the output is 0. With a = 2 and
                    // b = -0.5 the break is at 0.25, and X = 0.5 gives 0.5 raised to the first
                    // parameter.
                    if (X >= -b / a)
                        return (float)Math.Pow(a * X + b, m_Params[0]);
                    else
                        return (float)0.0;
                case (int)FunctionTypeEnum.H2:
                    a = m_Params[1];
                    b = m_Params[2];
                    if (X >= -b / a)
                        return (float)Math.Pow(a * X + b, m_Params[0]) + m_Params[3];
                    else
                        return m_Params[3];
                case (int)FunctionTypeEnum.H3:
                    // Types H3 and H4 switch at the threshold stored in the fifth parameter
                    // instead of computing it from a and b; below it the output is linear in X.
                    if (X >= m_Params[4])
                        return (float)Math.Pow((double)m_Params[1] * X + m_Params[2], m_Params[0]);
                    else
                        return m_Params[3] * X;
                case (int)FunctionTypeEnum.H4:
                    if (X >= m_Params[4])
                        return (float)Math.Pow((double)m_Params[1] * X + m_Params[2], m_Params[0]) + m_Params[5];
                    else
                        return m_Params[3] * X + m_Params[6];
                default:
                    return X;
            }
        }

        public string Describe()
        {
            System.Text.StringBuilder builder = new();

            // Prints the raw type code as four hex digits, followed by formulas filled in with the
            // parameter values.
            builder.AppendLine($"FunctionType: {m_FunctionType:X4}");
            switch (m_FunctionType)
            {
                case (int)FunctionTypeEnum.Gamma:
                    builder.AppendLine($"Y = X ^ {m_Params[0]}");
                    break;
                case (int)FunctionTypeEnum.H1:
                    builder.AppendLine($"Y = 0 when (X < {-m_Params[2]} / {m_Params[1]})");
                    builder.AppendLine($"Y = ({m_Params[1]} * X + {m_Params[2]}) ^ {m_Params[0]} when (X >= {m_Params[2]} / {m_Params[1]})");
                    break;
                case (int)FunctionTypeEnum.H2:
                    builder.AppendLine($"Y = {m_Params[3]} when (X < {-m_Params[2]} / {m_Params[1]})");
                    builder.AppendLine($"Y = ({m_Params[1]} * X + {m_Params[2]}) ^ {m_Params[0]} + {m_Params[3]} when (X >= {m_Params[2]} / {m_Params[1]})");
                    break;
                case (int)FunctionTypeEnum.H3:
                    builder.AppendLine($"Y = {m_Params[3]} when (X < {m_Params[4]})");
                    builder.AppendLine($"Y = ({m_Params[1]} * X + {m_Params[2]}) ^ {m_Params[0]} when (X >= {m_Params[4]})");
                    break;
                case (int)FunctionTypeEnum.H4:
                    builder.AppendLine($"Y = {m_Params[3]} * X + {m_Params[6]} when (X < {m_Params[4]})");
                    builder.AppendLine($"Y = ({m_Params[1]} * X + {m_Params[2]}) ^ {m_Params[0]} + {m_Params[5]} when (X >= {m_Params[4]})");
                    break;
                default:
                    // Unknown codes have zero parameters after SetFunctionType, so only this
                    // header line is printed for them.
                    builder.AppendLine($"Unknown Function with {m_NbParams} parameters:");
                    // extract params
                    for (int i = 0; i < m_NbParams; i++)
                        builder.AppendLine($"Param[{i}] = {m_Params[i]}");
                    break;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Takes only a name, so it does not override the three-argument base DumpLut; through that
        /// signature a parametric curve still dumps as an empty string.
        /// </summary>
        public string DumpLut(string name)
        {
            System.Text.StringBuilder builder = new();

            builder.AppendLine($"BEGIN_CURVE {name}");
            builder.AppendLine(Describe());
            return builder.ToString();
        }
    }
}
