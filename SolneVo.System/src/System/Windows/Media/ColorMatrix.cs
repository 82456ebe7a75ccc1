/*
 * Builds, combines, inverts and applies 4x4 float matrices that transform colours as row vectors:
 * a colour (r, g, b) becomes r times row 1 plus g times row 2 plus b times row 3 plus row 4. The
 * fourth row (OffsetX, OffsetY, OffsetZ, M44) therefore holds offsets, and the fourth column holds
 * projective terms. Append(m) stores this * m, so m acts after the current transform, and
 * Prepend(m) stores m * this, so m acts first; most builders (scale, offset, rotation, saturation,
 * hue, colour-space and white-point adaptation) come in both forms. A known-identity flag, true by
 * default, lets identity matrices skip multiplication, and mutators that write fields clear it
 * first. Parse and ConvertToString read and write the sixteen values in row order, or the single
 * word Identity.
 */
using System.Globalization;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace System.Windows.Media;

/// <summary>
/// Being a struct, a ColorMatrix is copied on assignment, which the builders rely on: they copy
/// Identity into a local, shape it, and multiply it in, leaving the shared static instances
/// unchanged.
/// </summary>
public struct ColorMatrix : IFormattable
{
    /// <summary>
    /// Luminance weights for saturation, luminance and hue rotation. They sum to exactly 1.0
    /// (0.3086 + 0.6094 + 0.082), which is what keeps grays gray in SetSaturationMatrix. Saturate
    /// and SaturatePrepend take them as default weights, and SetLuminanceMatrix writes them
    /// directly.
    /// </summary>
    public const float c_RLum = 0.3086f;
    public const float c_GLum = 0.6094f;
    public const float c_BLum = 0.082f;

    /// <summary>
    /// The sixteen entries in row order. Rows 1 to 3 weight the r, g and b inputs, row 4 (_offsetX,
    /// _offsetY, _offsetZ, _m44) is added as offsets, and column 4 (_m14, _m24, _m34, _m44) gives
    /// the homogeneous divisor that TransformPoint uses on non-affine matrices.
    /// </summary>
    private float _m11;
    private float _m12;
    private float _m13;
    private float _m14;
    private float _m21;
    private float _m22;
    private float _m23;
    private float _m24;
    private float _m31;
    private float _m32;
    private float _m33;
    private float _m34;
    private float _offsetX;
    private float _offsetY;
    private float _offsetZ;
    private float _m44;
    /// <summary>
    /// Stored negated so that default(ColorMatrix), whose fields are all zero and whose flag is
    /// false, counts as a known identity. While the flag says identity, the raw diagonal fields may
    /// be zero, so the diagonal getters report 1 and every setter first copies s_identity in before
    /// clearing the flag.
    /// </summary>
    private bool _isNotKnownIdentity;
    /// <summary>
    /// Holds real identity values with the flag set; Identity hands out copies of it, and setters
    /// copy it into this so that leaving the known-identity state starts from identity values
    /// rather than zeros.
    /// </summary>
    private static readonly ColorMatrix s_identity;
    /// <summary>
    /// Cone-response matrices for chromatic adaptation, built in the static constructor through the
    /// 16-argument constructor, so they are not flagged as identity and carry zero offsets with an
    /// affine fourth column.
    /// </summary>
    public static readonly ColorMatrix s_Bradford;
    public static readonly ColorMatrix s_VonKries;
    /// <summary>
    /// Inverses computed once in the static constructor through Inverse; the adaptation methods
    /// append them after the white-point scale to return from the cone space to XYZ.
    /// </summary>
    public static readonly ColorMatrix s_InvBradford;
    public static readonly ColorMatrix s_InvVonSkies;

    /// <summary>
    /// Replaces this with GetTransposed; the result is not flagged as known identity even when the
    /// input was, because GetTransposed builds its value through property setters.
    /// </summary>
    public void Transpose()
    {
        this = GetTransposed();
    }

    /// <summary>
    /// Mirrors the entries across the main diagonal, with the offset row trading places with the
    /// fourth column, so OffsetX moves to M14. The initializer starts from a default value; its
    /// first setter copies s_identity in and clears the flag. Reading through getters means a
    /// flagged identity source still yields 1 on the diagonal.
    /// </summary>
    public ColorMatrix GetTransposed()
    {
        return new ColorMatrix
        {
            M11 = M11,
            M12 = M21,
            M13 = M31,
            M14 = OffsetX,
            M21 = M12,
            M22 = M22,
            M23 = M32,
            M24 = OffsetY,
            M31 = M13,
            M32 = M23,
            M33 = M33,
            M34 = OffsetZ,
            OffsetX = M14,
            OffsetY = M24,
            OffsetZ = M34,
            M44 = M44
        };
    }

    /// <summary>
    /// Returns the values row by row, in the order the 16-argument constructor takes and Parse
    /// reads. Getters are used so that a flagged default struct, whose raw fields are zero, still
    /// yields 1, 0, 0, 0, 0, 1 and so on.
    /// </summary>
    public float[] ToArray()
    {
        return new float[16]
        {
            M11, M12, M13, M14, M21, M22, M23, M24, M31, M32,
            M33, M34, OffsetX, OffsetY, OffsetZ, M44
        };
    }

    /// <summary>
    /// Column-by-column order, equal to ToArray of the transposed matrix: the first four values are
    /// M11, M21, M31 and OffsetX.
    /// </summary>
    public float[] ToTransposedArray()
    {
        return new float[16]
        {
            M11, M21, M31, OffsetX, M12, M22, M32, OffsetY, M13, M23,
            M33, OffsetZ, M14, M24, M34, M44
        };
    }

    /// <summary>
    /// Builds an adaptation from white illuFrom to white illuTo and appends it. For Bradford and
    /// VonKries, both whites are taken into that method's cone space, and the matrix is the cone
    /// matrix, then a diagonal scale of destination over source responses, then the inverse cone
    /// matrix. Any other method value scales X, Y and Z directly. A zero source component gives an
    /// infinite or NaN factor, since float division does not throw.
    /// </summary>
    public void ChromaticAdaptation(XYZ illuFrom, XYZ illuTo, AdaptationMethod method)
    {
        ColorMatrix adaptation = Identity;
        if (method == AdaptationMethod.Bradford)
        {
            // The white components are overwritten through ref with their Bradford-space values,
            // so the ratios below are taken in that space rather than in XYZ.
            s_Bradford.TransformVector(ref illuFrom.X, ref illuFrom.Y, ref illuFrom.Z);
            s_Bradford.TransformVector(ref illuTo.X, ref illuTo.Y, ref illuTo.Z);
            adaptation = s_Bradford;
            // Scale on this non-identity copy of s_Bradford multiplies its columns by the ratios,
            // which equals appending the diagonal scale. Because each ratio is destination over
            // source, the source white's responses land exactly on the destination white's.
            adaptation.Scale(illuTo.X / illuFrom.X, illuTo.Y / illuFrom.Y,
                illuTo.Z / illuFrom.Z);
            // Appending the inverse last yields colour times cone matrix, times scale, times
            // inverse: into the cone space, scale, and back to XYZ.
            adaptation.Append(s_InvBradford);
        }
        else if (method == AdaptationMethod.VonKries)
        {
            // s_VonKries has zero offsets and an affine last column, so TransformPoint gives the
            // same numbers here as TransformVector gives in the Bradford branch.
            s_VonKries.TransformPoint(ref illuFrom.X, ref illuFrom.Y, ref illuFrom.Z);
            s_VonKries.TransformPoint(ref illuTo.X, ref illuTo.Y, ref illuTo.Z);
            adaptation = s_VonKries;
            adaptation.Scale(illuTo.X / illuFrom.X, illuTo.Y / illuFrom.Y,
                illuTo.Z / illuFrom.Z);
            adaptation.Append(s_InvVonSkies);
        }
        else
        {
            // adaptation is still the known identity here, so Scale just builds the diagonal matrix
            // in XYZ.
            adaptation.Scale(illuTo.X / illuFrom.X, illuTo.Y / illuFrom.Y,
                illuTo.Z / illuFrom.Z);
        }

        // Appended, so the adaptation acts after whatever this matrix already does;
        // ColorConvertion relies on this when it calls the Illuminant overload on a matrix that
        // starts as RGB2XYZ.
        Append(adaptation);
    }

    /// <summary>
    /// Same construction as ChromaticAdaptation, with the two white points looked up through
    /// ColorUtility.GetRefWhite; ColorConvertion calls this on its RGB-to-XYZ matrix when the
    /// illuminants differ.
    /// </summary>
    public void Adaptation(Illuminant source, Illuminant destination, AdaptationMethod method)
    {
        XYZ sourceWhite = ColorUtility.GetRefWhite(source);
        XYZ destinationWhite = ColorUtility.GetRefWhite(destination);
        ColorMatrix adaptation = Identity;
        if (method == AdaptationMethod.Bradford)
        {
            s_Bradford.TransformVector(ref sourceWhite.X, ref sourceWhite.Y, ref sourceWhite.Z);
            s_Bradford.TransformVector(ref destinationWhite.X, ref destinationWhite.Y, ref destinationWhite.Z);
            adaptation = s_Bradford;
            adaptation.Scale(destinationWhite.X / sourceWhite.X, destinationWhite.Y / sourceWhite.Y, destinationWhite.Z / sourceWhite.Z);
            adaptation.Append(s_InvBradford);
        }
        else if (method == AdaptationMethod.VonKries)
        {
            s_VonKries.TransformPoint(ref sourceWhite.X, ref sourceWhite.Y, ref sourceWhite.Z);
            s_VonKries.TransformPoint(ref destinationWhite.X, ref destinationWhite.Y, ref destinationWhite.Z);
            adaptation = s_VonKries;
            adaptation.Scale(destinationWhite.X / sourceWhite.X, destinationWhite.Y / sourceWhite.Y, destinationWhite.Z / sourceWhite.Z);
            adaptation.Append(s_InvVonSkies);
        }
        else
        {
            // With no cone transform, each XYZ component is scaled by destination over source
            // white; a source X of 0.95 and a destination X of 0.96 give M11 = 0.96 / 0.95 ≈
            // 1.0105.
            adaptation.Scale(destinationWhite.X / sourceWhite.X, destinationWhite.Y / sourceWhite.Y, destinationWhite.Z / sourceWhite.Z);
        }

        Append(adaptation);
    }

    /// <summary>
    /// Overload that takes the two white points directly; sourceWhite and destinationWhite are the
    /// working variables that the cone transforms overwrite, and the result is appended as in the
    /// other overloads.
    /// </summary>
    public void Adaptation(XYZ refWhite, XYZ targetWhite, AdaptationMethod method)
    {
        XYZ sourceWhite = refWhite;
        XYZ destinationWhite = targetWhite;
        ColorMatrix adaptation = Identity;
        if (method == AdaptationMethod.Bradford)
        {
            s_Bradford.TransformVector(ref sourceWhite.X, ref sourceWhite.Y, ref sourceWhite.Z);
            s_Bradford.TransformVector(ref destinationWhite.X, ref destinationWhite.Y, ref destinationWhite.Z);
            adaptation = s_Bradford;
            adaptation.Scale(destinationWhite.X / sourceWhite.X, destinationWhite.Y / sourceWhite.Y, destinationWhite.Z / sourceWhite.Z);
            adaptation.Append(s_InvBradford);
        }
        else if (method == AdaptationMethod.VonKries)
        {
            s_VonKries.TransformPoint(ref sourceWhite.X, ref sourceWhite.Y, ref sourceWhite.Z);
            s_VonKries.TransformPoint(ref destinationWhite.X, ref destinationWhite.Y, ref destinationWhite.Z);
            adaptation = s_VonKries;
            adaptation.Scale(destinationWhite.X / sourceWhite.X, destinationWhite.Y / sourceWhite.Y, destinationWhite.Z / sourceWhite.Z);
            adaptation.Append(s_InvVonSkies);
        }
        else
        {
            adaptation.Scale(destinationWhite.X / sourceWhite.X, destinationWhite.Y / sourceWhite.Y, destinationWhite.Z / sourceWhite.Z);
        }

        Append(adaptation);
    }

    /// <summary>
    /// Builds one matrix for source RGB to XYZ, an optional white adaptation, then XYZ to
    /// destination RGB, and appends it to this. The adaptation must sit between the two conversions
    /// because it works on XYZ values, and each stage is appended so that it acts on the previous
    /// stage's output.
    /// </summary>
    public void ColorConvertion(ColorSpace sourceModel, ColorSpace destinationModel,
        AdaptationMethod method = AdaptationMethod.Bradford)
    {
        ColorMatrix conversion = sourceModel.RGB2XYZ;
        // Equal illuminants skip adaptation, leaving only the two space matrices in the chain.
        if (sourceModel.Illuminant != destinationModel.Illuminant)
        {
            conversion.Adaptation(sourceModel.Illuminant, destinationModel.Illuminant, method);
        }

        conversion.Append(destinationModel.XYZ2RGB);
        Append(conversion);
    }

    public void ColorConvertion(ColorSpaceEnum sourceModel, Illuminant sourceIlluminant,
        ColorSpaceEnum destinationModel, Illuminant destinationIlluminant, AdaptationMethod method)
    {
        // Same pipeline as the ColorSpace overload, with the spaces created from the enum values;
        // the illuminants tested and used for adaptation come from the arguments, not from the
        // created spaces.
        ColorMatrix conversion = new ColorSpace(sourceModel).RGB2XYZ;
        if (sourceIlluminant != destinationIlluminant)
        {
            conversion.Adaptation(sourceIlluminant, destinationIlluminant, method);
        }

        conversion.Append(new ColorSpace(destinationModel).XYZ2RGB);
        Append(conversion);
    }

    /// <summary>
    /// Appends the space's RGB2XYZ matrix; space is taken by ref but only read.
    /// </summary>
    public void RgbToXyz(ref ColorSpace space)
    {
        Append(space.RGB2XYZ);
    }

    /// <summary>
    /// Appends the space's XYZ2RGB matrix, so an RgbToXyz followed by XyzToRgb on the same space
    /// chains the two tables.
    /// </summary>
    public void XyzToRgb(ref ColorSpace space)
    {
        Append(space.XYZ2RGB);
    }

    /// <summary>
    /// Returns a copy of s_identity with the flag set; since the struct is copied, mutating the
    /// result never changes the shared value.
    /// </summary>
    public static ColorMatrix Identity
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return s_identity; }
    }

    /// <summary>
    /// True for a flagged identity, or when all sixteen entries exactly equal identity values. In
    /// the second case the getter also sets the flag on the instance it runs on, so later
    /// operations on that instance take the identity shortcuts.
    /// </summary>
    public bool IsIdentity
    {
        get
        {
            if (IsKnownIdentity())
            {
                return true;
            }

            // Comparisons are exact, so an entry off by rounding, such as 0.99999994 on the
            // diagonal, leaves the matrix unflagged and reported as non-identity.
            if (_m11 == 1f && _m12 == 0f && _m13 == 0f && _m14 == 0f &&
                _m21 == 0f && _m22 == 1f && _m23 == 0f && _m24 == 0f &&
                _m31 == 0f && _m32 == 0f && _m33 == 1f && _m34 == 0f &&
                _offsetX == 0f && _offsetY == 0f && _offsetZ == 0f && _m44 == 1f)
            {
                SetKnownIdentity(true);
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Affine means the fourth column is exactly (0, 0, 0, 1), so no homogeneous divide is needed.
    /// A flagged identity counts as affine without reading fields, since its raw _m44 may be zero.
    /// </summary>
    public bool IsAffine
    {
        get
        {
            if (!IsKnownIdentity() && (!(_m14 == 0f) || !(_m24 == 0f) || !(_m34 == 0f) ||
                                   !(_m44 == 1f)))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A flagged identity returns 1, and an affine matrix uses the 3x3 determinant of the
    /// upper-left block, which equals the 4x4 value when column 4 is (0, 0, 0, 1). Otherwise num to
    /// num6 are 2x2 minors of columns 3 and 4, num7 to num10 are cofactors built from them, and the
    /// result expands down column 1. A scale of 2, 3, 4 is affine and gives 24.
    /// </summary>
    public float Determinant
    {
        get
        {
            if (IsKnownIdentity())
            {
                return 1f;
            }

            if (IsAffine)
            {
                return GetAffineDeterminant();
            }

            float num = _m13 * _m24 - _m23 * _m14;
            float num2 = _m13 * _m34 - _m33 * _m14;
            float num3 = _m13 * _m44 - _offsetZ * _m14;
            float num4 = _m23 * _m34 - _m33 * _m24;
            float num5 = _m23 * _m44 - _offsetZ * _m24;
            float num6 = _m33 * _m44 - _offsetZ * _m34;
            float num7 = _m22 * num2 - _m32 * num - _m12 * num4;
            float num8 = _m12 * num5 - _m22 * num3 + _offsetY * num;
            float num9 = _m32 * num3 - _offsetY * num2 - _m12 * num6;
            float num10 = _m22 * num6 - _m32 * num5 + _offsetY * num4;
            return _offsetX * num7 + _m31 * num8 + _m21 * num9 + _m11 * num10;
        }
    }

    /// <summary>
    /// Uses the same determinant as TryInvert, so whatever FloatExtensions.IsZero counts as zero
    /// makes both HasInverse false and TryInvert fail.
    /// </summary>
    public bool HasInverse => !FloatExtensions.IsZero(Determinant);

    /// <summary>
    /// The four diagonal getters check the flag because a flagged default struct has zero raw
    /// fields. Off-diagonal getters read the field directly, which is zero in both s_identity and a
    /// default struct.
    /// </summary>
    public float M11
    {
        get
        {
            if (IsKnownIdentity()) return 1f;
            return _m11;
        }
        set
        {
            // Leaving the known-identity state: s_identity is copied in first so that the
            // unwritten entries hold identity values, not the zeros of a default struct; then the
            // flag is cleared and the one entry is written.
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m11 = value;
        }
    }

    /// <summary>
    /// Off-diagonal getter returns the raw field; the setter follows the same copy-then-clear steps
    /// as M11.
    /// </summary>
    public float M12
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m12; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m12 = value;
        }
    }

    public float M13
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m13; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m13 = value;
        }
    }

    public float M14
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m14; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m14 = value;
        }
    }

    public float M21
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m21; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m21 = value;
        }
    }

    public float M22
    {
        get
        {
            if (IsKnownIdentity()) return 1f;
            return _m22;
        }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m22 = value;
        }
    }

    public float M23
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m23; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m23 = value;
        }
    }

    public float M24
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m24; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m24 = value;
        }
    }

    public float M31
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m31; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m31 = value;
        }
    }

    public float M32
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m32; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m32 = value;
        }
    }

    public float M33
    {
        get
        {
            if (IsKnownIdentity()) return 1f;
            return _m33;
        }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m33 = value;
        }
    }

    public float M34
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _m34; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m34 = value;
        }
    }

    public float OffsetX
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _offsetX; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _offsetX = value;
        }
    }

    public float OffsetY
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _offsetY; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _offsetY = value;
        }
    }

    public float OffsetZ
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get { return _offsetZ; }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _offsetZ = value;
        }
    }

    public float M44
    {
        get
        {
            if (IsKnownIdentity()) return 1f;
            return _m44;
        }
        set
        {
            if (IsKnownIdentity())
            {
                this = s_identity;
                SetKnownIdentity(false);
            }

            _m44 = value;
        }
    }

    /// <summary>
    /// True for s_identity, for default(ColorMatrix), and for an instance on which IsIdentity has
    /// matched identity values.
    /// </summary>
    private bool IsKnownIdentity()
    {
        return !_isNotKnownIdentity;
    }

    /// <summary>
    /// Only sets the flag. Setting it true is done where the fields already hold identity values
    /// (CreateIdentity, IsIdentity), and setting it false comes after real entries have been
    /// written.
    /// </summary>
    private void SetKnownIdentity(bool value)
    {
        _isNotKnownIdentity = !value;
    }

    /// <summary>
    /// Takes the entries row by row, the same order as ToArray and Parse, and clears the flag, so
    /// even identity values passed here are not known identity until IsIdentity checks them.
    /// </summary>
    public ColorMatrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23,
        float m24, float m31, float m32, float m33, float m34, float offsetX, float offsetY,
        float offsetZ, float m44)
    {
        _m11 = m11;
        _m12 = m12;
        _m13 = m13;
        _m14 = m14;
        _m21 = m21;
        _m22 = m22;
        _m23 = m23;
        _m24 = m24;
        _m31 = m31;
        _m32 = m32;
        _m33 = m33;
        _m34 = m34;
        _offsetX = offsetX;
        _offsetY = offsetY;
        _offsetZ = offsetZ;
        _m44 = m44;
        _isNotKnownIdentity = true;
    }

    /// <summary>
    /// Fills the 3x3 linear part and pads it to an affine matrix: zero offsets, zero fourth column,
    /// and M44 of 1.
    /// </summary>
    public ColorMatrix(float m11, float m12, float m13, float m21, float m22, float m23, float m31,
        float m32, float m33)
    {
        _m11 = m11;
        _m12 = m12;
        _m13 = m13;
        _m14 = 0f;
        _m21 = m21;
        _m22 = m22;
        _m23 = m23;
        _m24 = 0f;
        _m31 = m31;
        _m32 = m32;
        _m33 = m33;
        _m34 = 0f;
        _offsetX = 0f;
        _offsetY = 0f;
        _offsetZ = 0f;
        _m44 = 1f;
        _isNotKnownIdentity = true;
    }

    /// <summary>
    /// Restores identity values and the flag together, so later builders take their direct-write
    /// shortcut.
    /// </summary>
    public void SetIdentity()
    {
        this = s_identity;
    }

    /// <summary>
    /// Computes matrix * this: matrix acts on a colour first, then the existing transform.
    /// </summary>
    public void Prepend(ColorMatrix matrix)
    {
        this = matrix * this;
    }

    /// <summary>
    /// Computes this * matrix: the existing transform acts first, then matrix.
    /// </summary>
    public void Append(ColorMatrix matrix)
    {
        this = this * matrix;
    }

    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public static ColorMatrix Multiply(ColorMatrix matrix1, ColorMatrix matrix2)
    {
        return matrix1 * matrix2;
    }

    /// <summary>
    /// A flagged operand returns the other operand unchanged and skips 64 multiplications; this
    /// also keeps a default struct, whose raw diagonal is zero, out of the product below. Otherwise
    /// entry (i, j) is row i of matrix1 times column j of matrix2, with the offset row as row 4.
    /// The 16-argument constructor leaves the result unflagged even when it equals identity.
    /// </summary>
    public static ColorMatrix operator *(ColorMatrix matrix1, ColorMatrix matrix2)
    {
        if (matrix1.IsKnownIdentity())
        {
            return matrix2;
        }

        if (matrix2.IsKnownIdentity())
        {
            return matrix1;
        }

        return new ColorMatrix(
            matrix1._m11 * matrix2._m11 + matrix1._m12 * matrix2._m21 +
            matrix1._m13 * matrix2._m31 + matrix1._m14 * matrix2._offsetX,
            matrix1._m11 * matrix2._m12 + matrix1._m12 * matrix2._m22 +
            matrix1._m13 * matrix2._m32 + matrix1._m14 * matrix2._offsetY,
            matrix1._m11 * matrix2._m13 + matrix1._m12 * matrix2._m23 +
            matrix1._m13 * matrix2._m33 + matrix1._m14 * matrix2._offsetZ,
            matrix1._m11 * matrix2._m14 + matrix1._m12 * matrix2._m24 +
            matrix1._m13 * matrix2._m34 + matrix1._m14 * matrix2._m44,
            matrix1._m21 * matrix2._m11 + matrix1._m22 * matrix2._m21 +
            matrix1._m23 * matrix2._m31 + matrix1._m24 * matrix2._offsetX,
            matrix1._m21 * matrix2._m12 + matrix1._m22 * matrix2._m22 +
            matrix1._m23 * matrix2._m32 + matrix1._m24 * matrix2._offsetY,
            matrix1._m21 * matrix2._m13 + matrix1._m22 * matrix2._m23 +
            matrix1._m23 * matrix2._m33 + matrix1._m24 * matrix2._offsetZ,
            matrix1._m21 * matrix2._m14 + matrix1._m22 * matrix2._m24 +
            matrix1._m23 * matrix2._m34 + matrix1._m24 * matrix2._m44,
            matrix1._m31 * matrix2._m11 + matrix1._m32 * matrix2._m21 +
            matrix1._m33 * matrix2._m31 + matrix1._m34 * matrix2._offsetX,
            matrix1._m31 * matrix2._m12 + matrix1._m32 * matrix2._m22 +
            matrix1._m33 * matrix2._m32 + matrix1._m34 * matrix2._offsetY,
            matrix1._m31 * matrix2._m13 + matrix1._m32 * matrix2._m23 +
            matrix1._m33 * matrix2._m33 + matrix1._m34 * matrix2._offsetZ,
            matrix1._m31 * matrix2._m14 + matrix1._m32 * matrix2._m24 +
            matrix1._m33 * matrix2._m34 + matrix1._m34 * matrix2._m44,
            matrix1._offsetX * matrix2._m11 + matrix1._offsetY * matrix2._m21 +
            matrix1._offsetZ * matrix2._m31 + matrix1._m44 * matrix2._offsetX,
            matrix1._offsetX * matrix2._m12 + matrix1._offsetY * matrix2._m22 +
            matrix1._offsetZ * matrix2._m32 + matrix1._m44 * matrix2._offsetY,
            matrix1._offsetX * matrix2._m13 + matrix1._offsetY * matrix2._m23 +
            matrix1._offsetZ * matrix2._m33 + matrix1._m44 * matrix2._offsetZ,
            matrix1._offsetX * matrix2._m14 + matrix1._offsetY * matrix2._m24 +
            matrix1._offsetZ * matrix2._m34 + matrix1._m44 * matrix2._m44);
    }

    /// <summary>
    /// Inverts in place. TryInvert returns false before writing any field, so this keeps its old
    /// values when the exception is thrown.
    /// </summary>
    public void Invert()
    {
        if (!TryInvert())
        {
            throw new InvalidOperationException("ColorMatrix_NotInvertible");
        }
    }

    /// <summary>
    /// Inverts a copy, leaving this unchanged; a singular matrix throws the same exception as
    /// Invert.
    /// </summary>
    public ColorMatrix Inverse()
    {
        ColorMatrix inverse = this;
        inverse.Invert();
        return inverse;
    }

    /// <summary>
    /// 3x3 determinant of the upper-left block, by cofactor expansion down column 1; equals the
    /// full determinant when IsAffine holds.
    /// </summary>
    internal float GetAffineDeterminant()
    {
        float cofactor31 = _m12 * _m23 - _m22 * _m13;
        float cofactor21 = _m32 * _m13 - _m12 * _m33;
        float cofactor11 = _m22 * _m33 - _m32 * _m23;
        return _m31 * cofactor31 + _m21 * cofactor21 + _m11 * cofactor11;
    }

    /// <summary>
    /// Affine inverse: the 3x3 block becomes its adjugate over the determinant, and the offset row
    /// becomes minus the old offsets times that inverse, via num14 to num16. Column 4 is not
    /// written because it stays (0, 0, 0, 1). Scale 2 with offset 1 becomes scale 0.5 with offset
    /// -0.5, so 1 maps to 3 and back to 1.
    /// </summary>
    internal bool TryInvertAffine()
    {
        float cofactor31 = _m12 * _m23 - _m22 * _m13;
        float cofactor21 = _m32 * _m13 - _m12 * _m33;
        float cofactor11 = _m22 * _m33 - _m32 * _m23;
        float determinant = _m31 * cofactor31 + _m21 * cofactor21 + _m11 * cofactor11;
        // A singular block returns false before any field is written, leaving the matrix as it
        // was.
        if (FloatExtensions.IsZero(determinant))
        {
            return false;
        }

        float num5 = _m21 * _m13 - _m11 * _m23;
        float num6 = _m11 * _m33 - _m31 * _m13;
        float num7 = _m31 * _m23 - _m21 * _m33;
        float num8 = _m11 * _m22 - _m21 * _m12;
        float num9 = _m11 * _m32 - _m31 * _m12;
        float num10 = _m11 * _offsetY - _offsetX * _m12;
        float num11 = _m21 * _m32 - _m31 * _m22;
        float num12 = _m21 * _offsetY - _offsetX * _m22;
        float num13 = _m31 * _offsetY - _offsetX * _m32;
        float num14 = _m23 * num10 - _offsetZ * num8 - _m13 * num12;
        float num15 = _m13 * num13 - _m33 * num10 + _offsetZ * num9;
        float num16 = _m33 * num12 - _offsetZ * num11 - _m23 * num13;
        float num17 = num8;
        float num18 = -num9;
        float num19 = num11;
        float inverseDeterminant = 1f / determinant;
        _m11 = cofactor11 * inverseDeterminant;
        _m12 = cofactor21 * inverseDeterminant;
        _m13 = cofactor31 * inverseDeterminant;
        _m21 = num7 * inverseDeterminant;
        _m22 = num6 * inverseDeterminant;
        _m23 = num5 * inverseDeterminant;
        _m31 = num19 * inverseDeterminant;
        _m32 = num18 * inverseDeterminant;
        _m33 = num17 * inverseDeterminant;
        _offsetX = num16 * inverseDeterminant;
        _offsetY = num15 * inverseDeterminant;
        _offsetZ = num14 * inverseDeterminant;
        return true;
    }

    /// <summary>
    /// A flagged identity is its own inverse, and affine matrices take the cheaper path. Otherwise
    /// the determinant is expanded as in Determinant, and the inverse is the adjugate times 1 /
    /// determinant. num12 to num23 are the remaining cofactors, and num to num6 are reused below
    /// for 2x2 minors of columns 1 and 2.
    /// </summary>
    internal bool TryInvert()
    {
        if (IsKnownIdentity())
        {
            return true;
        }

        if (IsAffine)
        {
            return TryInvertAffine();
        }

        float num = _m13 * _m24 - _m23 * _m14;
        float num2 = _m13 * _m34 - _m33 * _m14;
        float num3 = _m13 * _m44 - _offsetZ * _m14;
        float num4 = _m23 * _m34 - _m33 * _m24;
        float num5 = _m23 * _m44 - _offsetZ * _m24;
        float num6 = _m33 * _m44 - _offsetZ * _m34;
        float num7 = _m22 * num2 - _m32 * num - _m12 * num4;
        float num8 = _m12 * num5 - _m22 * num3 + _offsetY * num;
        float num9 = _m32 * num3 - _offsetY * num2 - _m12 * num6;
        float num10 = _m22 * num6 - _m32 * num5 + _offsetY * num4;
        float determinant = _offsetX * num7 + _m31 * num8 + _m21 * num9 + _m11 * num10;
        if (FloatExtensions.IsZero(determinant))
        {
            return false;
        }

        // These four cofactors must be formed before num to num6 are overwritten below, because
        // they still use the column 3 and 4 minors.
        float num12 = _m11 * num4 - _m21 * num2 + _m31 * num;
        float num13 = _m21 * num3 - _offsetX * num - _m11 * num5;
        float num14 = _m11 * num6 - _m31 * num3 + _offsetX * num2;
        float num15 = _m31 * num5 - _offsetX * num4 - _m21 * num6;
        num = _m11 * _m22 - _m21 * _m12;
        num2 = _m11 * _m32 - _m31 * _m12;
        num3 = _m11 * _offsetY - _offsetX * _m12;
        num4 = _m21 * _m32 - _m31 * _m22;
        num5 = _m21 * _offsetY - _offsetX * _m22;
        num6 = _m31 * _offsetY - _offsetX * _m32;
        float num16 = _m13 * num4 - _m23 * num2 + _m33 * num;
        float num17 = _m23 * num3 - _offsetZ * num - _m13 * num5;
        float num18 = _m13 * num6 - _m33 * num3 + _offsetZ * num2;
        float num19 = _m33 * num5 - _offsetZ * num4 - _m23 * num6;
        float num20 = _m24 * num2 - _m34 * num - _m14 * num4;
        float num21 = _m14 * num5 - _m24 * num3 + _m44 * num;
        float num22 = _m34 * num3 - _m44 * num2 - _m14 * num6;
        float num23 = _m24 * num6 - _m34 * num5 + _m44 * num4;
        float inverseDeterminant = 1f / determinant;
        _m11 = num10 * inverseDeterminant;
        _m12 = num9 * inverseDeterminant;
        _m13 = num8 * inverseDeterminant;
        _m14 = num7 * inverseDeterminant;
        _m21 = num15 * inverseDeterminant;
        _m22 = num14 * inverseDeterminant;
        _m23 = num13 * inverseDeterminant;
        _m24 = num12 * inverseDeterminant;
        _m31 = num23 * inverseDeterminant;
        _m32 = num22 * inverseDeterminant;
        _m33 = num21 * inverseDeterminant;
        _m34 = num20 * inverseDeterminant;
        _offsetX = num19 * inverseDeterminant;
        _offsetY = num18 * inverseDeterminant;
        _offsetZ = num17 * inverseDeterminant;
        _m44 = num16 * inverseDeterminant;
        return true;
    }

    /// <summary>
    /// If either side is flagged, they are equal exactly when both have identity values, which also
    /// covers a default struct with zero raw fields. Otherwise entries compare with float ==, so a
    /// NaN entry makes a matrix unequal even to itself.
    /// </summary>
    public static bool operator ==(ColorMatrix matrix1, ColorMatrix matrix2)
    {
        if (matrix1.IsKnownIdentity() || matrix2.IsKnownIdentity())
        {
            return matrix1.IsIdentity == matrix2.IsIdentity;
        }

        return matrix1.M11 == matrix2.M11 && matrix1.M12 == matrix2.M12 && matrix1.M13 == matrix2.M13 &&
               matrix1.M14 == matrix2.M14 && matrix1.M21 == matrix2.M21 && matrix1.M22 == matrix2.M22 &&
               matrix1.M23 == matrix2.M23 && matrix1.M24 == matrix2.M24 && matrix1.M31 == matrix2.M31 &&
               matrix1.M32 == matrix2.M32 && matrix1.M33 == matrix2.M33 && matrix1.M34 == matrix2.M34 &&
               matrix1.OffsetX == matrix2.OffsetX && matrix1.OffsetY == matrix2.OffsetY &&
               matrix1.OffsetZ == matrix2.OffsetZ && matrix1.M44 == matrix2.M44;
    }

    public static bool operator !=(ColorMatrix matrix1, ColorMatrix matrix2)
    {
        return !(matrix1 == matrix2);
    }

    /// <summary>
    /// Same as == except that entries use float.Equals, under which NaN equals NaN; both instance
    /// Equals overloads go through here.
    /// </summary>
    public static bool Equals(ColorMatrix matrix1, ColorMatrix matrix2)
    {
        if (matrix1.IsKnownIdentity() || matrix2.IsKnownIdentity())
        {
            return matrix1.IsIdentity == matrix2.IsIdentity;
        }

        if (matrix1.M11.Equals(matrix2.M11) && matrix1.M12.Equals(matrix2.M12) && matrix1.M13.Equals(matrix2.M13) &&
            matrix1.M14.Equals(matrix2.M14) && matrix1.M21.Equals(matrix2.M21) && matrix1.M22.Equals(matrix2.M22) &&
            matrix1.M23.Equals(matrix2.M23) && matrix1.M24.Equals(matrix2.M24) && matrix1.M31.Equals(matrix2.M31) &&
            matrix1.M32.Equals(matrix2.M32) && matrix1.M33.Equals(matrix2.M33) && matrix1.M34.Equals(matrix2.M34) &&
            matrix1.OffsetX.Equals(matrix2.OffsetX) && matrix1.OffsetY.Equals(matrix2.OffsetY) &&
            matrix1.OffsetZ.Equals(matrix2.OffsetZ))
        {
            return matrix1.M44.Equals(matrix2.M44);
        }

        return false;
    }

    /// <summary>
    /// Only a boxed ColorMatrix can compare equal; null or any other type gives false.
    /// </summary>
    public override bool Equals(object o)
    {
        if (o == null || !(o is ColorMatrix))
        {
            return false;
        }

        ColorMatrix matrix = (ColorMatrix)o;
        return Equals(this, matrix);
    }

    public bool Equals(ColorMatrix value)
    {
        return Equals(this, value);
    }

    /// <summary>
    /// A flagged identity hashes to 0; other matrices XOR the hashes of the sixteen entries, read
    /// through the getters.
    /// </summary>
    public override int GetHashCode()
    {
        if (IsKnownIdentity())
        {
            return 0;
        }

        return M11.GetHashCode() ^ M12.GetHashCode() ^ M13.GetHashCode() ^ M14.GetHashCode() ^ M21.GetHashCode() ^
               M22.GetHashCode() ^ M23.GetHashCode() ^ M24.GetHashCode() ^ M31.GetHashCode() ^ M32.GetHashCode() ^
               M33.GetHashCode() ^ M34.GetHashCode() ^ OffsetX.GetHashCode() ^ OffsetY.GetHashCode() ^
               OffsetZ.GetHashCode() ^ M44.GetHashCode();
    }

    /// <summary>
    /// Reads tokens with the invariant culture: either the single word Identity, giving the flagged
    /// Identity, or sixteen numbers in row order. C# evaluates arguments left to right, so
    /// successive tokens land in m11, m12 and onward to m44 in order, the layout ConvertToString
    /// writes.
    /// </summary>
    public static ColorMatrix Parse(string source)
    {
        IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
        TokenizerHelper2 tokenizerHelper = new TokenizerHelper2(source, invariantCulture);
        string firstToken = tokenizerHelper.NextTokenRequired();
        ColorMatrix result = ((firstToken == "Identity")
            ? Identity
            : new ColorMatrix(Convert.ToSingle(firstToken, invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture)));
        tokenizerHelper.LastTokenRequired();
        return result;
    }

    /// <summary>
    /// ToString and ToString(provider) pass a null format, so each value uses the provider's
    /// default float formatting, or the current culture's when provider is null.
    /// </summary>
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public override string ToString()
    {
        return ConvertToString(null, null);
    }

    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public string ToString(IFormatProvider provider)
    {
        return ConvertToString(null, provider);
    }

    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return ConvertToString(format, provider);
    }

    /// <summary>
    /// A matrix with identity values, flagged or not, prints as Identity. Otherwise placeholders
    /// {1} to {16} take the raw fields in row order, with {0}, the provider's numeric list
    /// separator, between them; format is spliced after each colon, so F2 yields {1:F2}. Raw fields
    /// hold real values here because the flagged case already returned.
    /// </summary>
    internal string ConvertToString(string format, IFormatProvider provider)
    {
        if (IsIdentity)
        {
            return "Identity";
        }

        char numericListSeparator = TokenizerHelper2.GetNumericListSeparator(provider);
        return string.Format(provider,
            "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}{0}{5:" + format + "}{0}{6:" +
            format + "}{0}{7:" + format + "}{0}{8:" + format + "}{0}{9:" + format + "}{0}{10:" + format + "}{0}{11:" +
            format + "}{0}{12:" + format + "}{0}{13:" + format + "}{0}{14:" + format + "}{0}{15:" + format + "}{0}{16:" +
            format + "}", numericListSeparator, _m11, _m12, _m13, _m14, _m21, _m22,
            _m23, _m24, _m31, _m32, _m33, _m34, _offsetX, _offsetY, _offsetZ,
            _m44);
    }


    /// <summary>
    /// Builds identity values through the 16-argument constructor, which clears the flag, then sets
    /// it; apart from default values and IsIdentity, this is the only place a matrix becomes known
    /// identity.
    /// </summary>
    private static ColorMatrix CreateIdentity()
    {
        ColorMatrix matrix = new ColorMatrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f);
        matrix.SetKnownIdentity(true);
        return matrix;
    }

    /// <summary>
    /// Writes the same values as s_Bradford into the 3x3 block and M44 only; the other fields stay
    /// zero because this runs on flagged identities. M44 is written explicitly because a default
    /// struct's raw M44 is zero.
    /// </summary>
    internal void SetBradfordMatrix()
    {
        _m11 = 0.8951f;
        _m12 = -0.7502f;
        _m13 = 0.0389f;
        _m21 = 0.2664f;
        _m22 = 1.7135f;
        _m23 = -0.0685f;
        _m31 = -0.1614f;
        _m32 = 0.0367f;
        _m33 = 1.0296f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// The Bradford entries mirrored across the diagonal, matching what GetTransposed returns for a
    /// matrix built by SetBradfordMatrix; it writes the same fields.
    /// </summary>
    internal void SetTransposedBradfordMatrix()
    {
        _m11 = 0.8951f;
        _m12 = 0.2664f;
        _m13 = -0.1614f;
        _m21 = -0.7502f;
        _m22 = 1.7135f;
        _m23 = 0.0367f;
        _m31 = 0.0389f;
        _m32 = -0.0685f;
        _m33 = 1.0296f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Writes the s_VonKries values into the 3x3 block and M44, on a flagged identity, so the
    /// unwritten fields are zero.
    /// </summary>
    internal void SetVonKriesMatrix()
    {
        _m11 = 0.40024f;
        _m12 = -0.2263f;
        _m13 = 0f;
        _m21 = 0.7076f;
        _m22 = 1.16532f;
        _m23 = 0f;
        _m31 = -0.08081f;
        _m32 = 0.0457f;
        _m33 = 0.91822f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// RGB-to-XYZ tables are in row-vector form, each row being one input channel's contribution to
    /// X, Y and Z; here white (1, 1, 1) gives Y = 0.2880402 + 0.7118741 + 0.0000857 = 1.
    /// </summary>
    internal void SetProPhotoRgbD50ToXyzMatrix()
    {
        _m11 = 0.7976749f;
        _m12 = 0.2880402f;
        _m13 = 0f;
        _m21 = 0.1351917f;
        _m22 = 0.7118741f;
        _m23 = 0f;
        _m31 = 0.0313534f;
        _m32 = 8.57E-05f;
        _m33 = 0.82521f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// White (1, 1, 1) gives X = 0.4124564 + 0.3575761 + 0.1804375 = 0.95047, and Y = 0.2126729 +
    /// 0.7151522 + 0.072175 ≈ 1.
    /// </summary>
    internal void SetSRgbD65ToXyzMatrix()
    {
        _m11 = 0.4124564f;
        _m12 = 0.2126729f;
        _m13 = 0.0193339f;
        _m21 = 0.3575761f;
        _m22 = 0.7151522f;
        _m23 = 0.119192f;
        _m31 = 0.1804375f;
        _m32 = 0.072175f;
        _m33 = 0.9503041f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// White (1, 1, 1) gives X = 0.4360747 + 0.3850649 + 0.1430804 = 0.96422, and Y = 0.2225045 +
    /// 0.7168786 + 0.0606169 = 1.
    /// </summary>
    internal void SetSRgbD50ToXyzMatrix()
    {
        _m11 = 0.4360747f;
        _m12 = 0.2225045f;
        _m13 = 0.0139322f;
        _m21 = 0.3850649f;
        _m22 = 0.7168786f;
        _m23 = 0.0971045f;
        _m31 = 0.1430804f;
        _m32 = 0.0606169f;
        _m33 = 0.7141733f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// XYZ-to-RGB tables are close to the inverses of the matching RGB-to-XYZ tables: 0.7976749 *
    /// 1.3459433 + 0.2880402 * -0.2556075 ≈ 1, so chaining the pair leaves colours nearly
    /// unchanged.
    /// </summary>
    internal void SetXyzToProPhotoRgbD50Matrix()
    {
        _m11 = 1.3459433f;
        _m12 = -0.5445989f;
        _m13 = 0f;
        _m21 = -0.2556075f;
        _m22 = 1.5081673f;
        _m23 = 0f;
        _m31 = -0.0511118f;
        _m32 = 0.0205351f;
        _m33 = 1.2118129f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    internal void SetXyzToSRgbD65Matrix()
    {
        _m11 = 3.2404542f;
        _m12 = -0.969266f;
        _m13 = 0.0556434f;
        _m21 = -1.5371385f;
        _m22 = 1.8760108f;
        _m23 = -0.2040259f;
        _m31 = -0.4985314f;
        _m32 = 0.041556f;
        _m33 = 1.0572252f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    internal void SetXyzToSRgbD50Matrix()
    {
        _m11 = 3.133856f;
        _m12 = -0.9787684f;
        _m13 = 0.0719453f;
        _m21 = -1.6168667f;
        _m22 = 1.9161415f;
        _m23 = -0.2289914f;
        _m31 = -0.4906146f;
        _m32 = 0.033454f;
        _m33 = 1.4052427f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Both branches produce the same product, sRGB D50 to XYZ then XYZ to ProPhoto. The first
    /// writes the first table directly, after which the flag is clear and XyzToProPhotoRgbD50
    /// appends the second table.
    /// </summary>
    public void sRgbD50ToProPhotoRgbD50()
    {
        if (IsKnownIdentity())
        {
            SetSRgbD50ToXyzMatrix();
            XyzToProPhotoRgbD50();
        }
        else
        {
            sRgbD50ToXyz();
            XyzToProPhotoRgbD50();
        }
    }

    /// <summary>
    /// Mirror of sRgbD50ToProPhotoRgbD50: ProPhoto to XYZ, then XYZ to sRGB D50, with the first
    /// table written directly on a flagged identity.
    /// </summary>
    public void ProPhotoRgbD50TosRgbD50()
    {
        if (IsKnownIdentity())
        {
            SetProPhotoRgbD50ToXyzMatrix();
            XyzTosRgbD50();
        }
        else
        {
            ProPhotoRgbD50ToXyz();
            XyzTosRgbD50();
        }
    }

    /// <summary>
    /// On a flagged identity the table is written in place instead of multiplied, since identity
    /// times table is the table. Otherwise a local identity copy is filled and appended, so the
    /// conversion acts after the existing transform.
    /// </summary>
    public void ProPhotoRgbD50ToXyz()
    {
        if (IsKnownIdentity())
        {
            SetProPhotoRgbD50ToXyzMatrix();
            return;
        }

        // The local copy of Identity has zero off-parts for the table to be written over, and
        // filling it leaves s_identity unchanged.
        ColorMatrix conversion = Identity;
        conversion.SetProPhotoRgbD50ToXyzMatrix();
        Append(conversion);
    }

    public void sRgbD65ToXyz()
    {
        if (IsKnownIdentity())
        {
            SetSRgbD65ToXyzMatrix();
            return;
        }

        ColorMatrix conversion = Identity;
        conversion.SetSRgbD65ToXyzMatrix();
        Append(conversion);
    }

    public void sRgbD50ToXyz()
    {
        if (IsKnownIdentity())
        {
            SetSRgbD50ToXyzMatrix();
            return;
        }

        ColorMatrix conversion = Identity;
        conversion.SetSRgbD50ToXyzMatrix();
        Append(conversion);
    }

    public void XyzToProPhotoRgbD50()
    {
        if (IsKnownIdentity())
        {
            SetXyzToProPhotoRgbD50Matrix();
            return;
        }

        ColorMatrix conversion = Identity;
        conversion.SetXyzToProPhotoRgbD50Matrix();
        Append(conversion);
    }

    public void XyzTosRgbD65()
    {
        if (IsKnownIdentity())
        {
            SetXyzToSRgbD65Matrix();
            return;
        }

        ColorMatrix conversion = Identity;
        conversion.SetXyzToSRgbD65Matrix();
        Append(conversion);
    }

    public void XyzTosRgbD50()
    {
        if (IsKnownIdentity())
        {
            SetXyzToSRgbD50Matrix();
            return;
        }

        ColorMatrix conversion = Identity;
        conversion.SetXyzToSRgbD50Matrix();
        Append(conversion);
    }

    /// <summary>
    /// Appends the Bradford cone matrix alone, with no white-point scale or inverse;
    /// ChromaticAdaptation builds the full adaptation.
    /// </summary>
    public void Bradford()
    {
        if (IsKnownIdentity())
        {
            SetBradfordMatrix();
            return;
        }

        ColorMatrix adaptation = Identity;
        adaptation.SetBradfordMatrix();
        Append(adaptation);
    }

    /// <summary>
    /// Appends the VonKries cone matrix alone, written directly when this is a flagged identity.
    /// </summary>
    public void VonKries()
    {
        if (IsKnownIdentity())
        {
            SetVonKriesMatrix();
            return;
        }

        ColorMatrix adaptation = Identity;
        adaptation.SetVonKriesMatrix();
        Append(adaptation);
    }

    /// <summary>
    /// Writes the diagonal as 1 as well as the offsets, because on a default struct the raw
    /// diagonal is zero.
    /// </summary>
    internal void SetTranslationMatrix(float offsetX, float offsetY, float offsetZ)
    {
        _m11 = (_m22 = (_m33 = (_m44 = 1f)));
        _offsetX = offsetX;
        _offsetY = offsetY;
        _offsetZ = offsetZ;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Appends a translation, whose row 4 holds the offsets, so each column j gains column 4 times
    /// offset j. For an affine matrix column 4 is (0, 0, 0, 1) and only the offset row changes: an
    /// OffsetX of 0.1 plus 0.2 becomes 0.3.
    /// </summary>
    public void Offset(float offsetX, float offsetY, float offsetZ)
    {
        if (IsKnownIdentity())
        {
            SetTranslationMatrix(offsetX, offsetY, offsetZ);
            return;
        }

        _m11 += _m14 * offsetX;
        _m12 += _m14 * offsetY;
        _m13 += _m14 * offsetZ;
        _m21 += _m24 * offsetX;
        _m22 += _m24 * offsetY;
        _m23 += _m24 * offsetZ;
        _m31 += _m34 * offsetX;
        _m32 += _m34 * offsetY;
        _m33 += _m34 * offsetZ;
        _offsetX += _m44 * offsetX;
        _offsetY += _m44 * offsetY;
        _offsetZ += _m44 * offsetZ;
    }

    /// <summary>
    /// Prepends a translation: the offset vector is pushed through rows 1 to 3 and added to row 4,
    /// so under an existing scale of 2 a prepended offset of 0.1 becomes an OffsetX of 0.2.
    /// </summary>
    public void OffsetPrepend(float offsetX, float offsetY, float offsetZ)
    {
        if (IsKnownIdentity())
        {
            SetTranslationMatrix(offsetX, offsetY, offsetZ);
            return;
        }

        _offsetX += _m11 * offsetX + _m21 * offsetY + _m31 * offsetZ;
        _offsetY += _m12 * offsetX + _m22 * offsetY + _m32 * offsetZ;
        _offsetZ += _m13 * offsetX + _m23 * offsetY + _m33 * offsetZ;
        _m44 += _m14 * offsetX + _m24 * offsetY + _m34 * offsetZ;
    }

    /// <summary>
    /// Every column gets the same weights, so each output channel equals 0.3086 r + 0.6094 g +
    /// 0.082 b; pure red (1, 0, 0) becomes (0.3086, 0.3086, 0.3086).
    /// </summary>
    internal void SetLuminanceMatrix()
    {
        _m11 = c_RLum;
        _m12 = c_RLum;
        _m13 = c_RLum;
        _m21 = c_GLum;
        _m22 = c_GLum;
        _m23 = c_GLum;
        _m31 = c_BLum;
        _m32 = c_BLum;
        _m33 = c_BLum;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Appends the luminance matrix, so the result is the gray of the already transformed colour;
    /// LuminancePrepend takes the gray of the input first.
    /// </summary>
    public void Luminance()
    {
        if (IsKnownIdentity())
        {
            SetLuminanceMatrix();
            return;
        }

        ColorMatrix luminance = Identity;
        luminance.SetLuminanceMatrix();
        Append(luminance);
    }

    public void LuminancePrepend()
    {
        if (IsKnownIdentity())
        {
            SetLuminanceMatrix();
            return;
        }

        ColorMatrix luminance = Identity;
        luminance.SetLuminanceMatrix();
        Prepend(luminance);
    }

    /// <summary>
    /// Blends identity with the luminance matrix: each entry is (1 - saturation) times its weight,
    /// plus saturation on the diagonal. Saturation 1 gives identity, 0 gives the luminance matrix,
    /// and values above 1 push colours further from gray. At 0.5 with default weights, M11 = 0.5 *
    /// 0.3086 + 0.5 = 0.6543 and M12 = 0.1543.
    /// </summary>
    internal void SetSaturationMatrix(float saturation, float rLum, float gLum, float bLum)
    {
        _m11 = (1f - saturation) * rLum + saturation;
        _m12 = (1f - saturation) * rLum;
        _m13 = (1f - saturation) * rLum;
        _m21 = (1f - saturation) * gLum;
        _m22 = (1f - saturation) * gLum + saturation;
        _m23 = (1f - saturation) * gLum;
        _m31 = (1f - saturation) * bLum;
        _m32 = (1f - saturation) * bLum;
        _m33 = (1f - saturation) * bLum + saturation;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Appends, so the saturation change acts on the output of the current transform;
    /// SaturatePrepend applies it to the input instead.
    /// </summary>
    public void Saturate(float saturation, float RLum = c_RLum, float GLum = c_GLum, float BLum = c_BLum)
    {
        if (IsKnownIdentity())
        {
            SetSaturationMatrix(saturation, RLum, GLum, BLum);
            return;
        }

        ColorMatrix saturationMatrix = Identity;
        saturationMatrix.SetSaturationMatrix(saturation, RLum, GLum, BLum);
        Append(saturationMatrix);
    }

    public void SaturatePrepend(float saturation, float RLum = c_RLum, float GLum = c_GLum, float BLum = c_BLum)
    {
        if (IsKnownIdentity())
        {
            SetSaturationMatrix(saturation, RLum, GLum, BLum);
            return;
        }

        ColorMatrix saturationMatrix = Identity;
        saturationMatrix.SetSaturationMatrix(saturation, RLum, GLum, BLum);
        Prepend(saturationMatrix);
    }

    /// <summary>
    /// Writes only the diagonal; this runs on flagged identities, whose other fields are zero.
    /// </summary>
    internal void SetScaleMatrix(float scaleX, float scaleY, float scaleZ)
    {
        _m11 = scaleX;
        _m22 = scaleY;
        _m33 = scaleZ;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Scale about a centre: offset = centre - centre * scale, so the centre maps to itself. With
    /// centre 0.5 and scale 2, the offset is -0.5, and 0.5 * 2 - 0.5 = 0.5.
    /// </summary>
    internal void SetScaleAtMatrix(float scaleX, float scaleY, float scaleZ, float centerX, float centerY, float centerZ)
    {
        _m11 = scaleX;
        _m22 = scaleY;
        _m33 = scaleZ;
        _m44 = 1f;
        _offsetX = centerX - centerX * scaleX;
        _offsetY = centerY - centerY * scaleY;
        _offsetZ = centerZ - centerZ * scaleZ;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Appending a diagonal scale multiplies each column j, offset row included, by the scale for
    /// channel j. Column 4 is untouched because the scale's fourth column is (0, 0, 0, 1). An
    /// existing offset of 0.1 under a scale of 2 becomes 0.2.
    /// </summary>
    public void Scale(float scaleX, float scaleY, float scaleZ)
    {
        if (IsKnownIdentity())
        {
            SetScaleMatrix(scaleX, scaleY, scaleZ);
            return;
        }

        _m11 *= scaleX;
        _m12 *= scaleY;
        _m13 *= scaleZ;
        _m21 *= scaleX;
        _m22 *= scaleY;
        _m23 *= scaleZ;
        _m31 *= scaleX;
        _m32 *= scaleY;
        _m33 *= scaleZ;
        _offsetX *= scaleX;
        _offsetY *= scaleY;
        _offsetZ *= scaleZ;
    }

    /// <summary>
    /// Prepending scales rows 1 to 3 instead, so the inputs are scaled before the existing
    /// transform; the offset row is unchanged.
    /// </summary>
    public void ScalePrepend(float scaleX, float scaleY, float scaleZ)
    {
        if (IsKnownIdentity())
        {
            SetScaleMatrix(scaleX, scaleY, scaleZ);
            return;
        }

        _m11 *= scaleX;
        _m12 *= scaleX;
        _m13 *= scaleX;
        _m14 *= scaleX;
        _m21 *= scaleY;
        _m22 *= scaleY;
        _m23 *= scaleY;
        _m24 *= scaleY;
        _m31 *= scaleZ;
        _m32 *= scaleZ;
        _m33 *= scaleZ;
        _m34 *= scaleZ;
    }

    /// <summary>
    /// Appends the SetScaleAtMatrix transform: each column j becomes pivot + scale * (column j -
    /// pivot), where pivot is column 4 times centre j. For an affine matrix, OffsetX 0 with centre
    /// 0.5 and scale 2 becomes 0.5 + 2 * (0 - 0.5) = -0.5, as SetScaleAtMatrix gives.
    /// </summary>
    public void ScaleAt(float scaleX, float scaleY, float scaleZ, float centerX, float centerY, float centerZ)
    {
        if (IsKnownIdentity())
        {
            SetScaleAtMatrix(scaleX, scaleY, scaleZ, centerX, centerY, centerZ);
            return;
        }

        float pivot = _m14 * centerX;
        _m11 = pivot + scaleX * (_m11 - pivot);
        pivot = _m14 * centerY;
        _m12 = pivot + scaleY * (_m12 - pivot);
        pivot = _m14 * centerZ;
        _m13 = pivot + scaleZ * (_m13 - pivot);
        pivot = _m24 * centerX;
        _m21 = pivot + scaleX * (_m21 - pivot);
        pivot = _m24 * centerY;
        _m22 = pivot + scaleY * (_m22 - pivot);
        pivot = _m24 * centerZ;
        _m23 = pivot + scaleZ * (_m23 - pivot);
        pivot = _m34 * centerX;
        _m31 = pivot + scaleX * (_m31 - pivot);
        pivot = _m34 * centerY;
        _m32 = pivot + scaleY * (_m32 - pivot);
        pivot = _m34 * centerZ;
        _m33 = pivot + scaleZ * (_m33 - pivot);
        pivot = _m44 * centerX;
        _offsetX = pivot + scaleX * (_offsetX - pivot);
        pivot = _m44 * centerY;
        _offsetY = pivot + scaleY * (_offsetY - pivot);
        pivot = _m44 * centerZ;
        _offsetZ = pivot + scaleZ * (_offsetZ - pivot);
    }

    /// <summary>
    /// Prepends the SetScaleAtMatrix transform: its offset row, the shifts, is pushed through rows
    /// 1 to 3 and added to row 4, then rows 1 to 3 are scaled. The offsets must be updated first
    /// because they need the unscaled rows.
    /// </summary>
    public void ScaleAtPrepend(float scaleX, float scaleY, float scaleZ, float centerX, float centerY, float centerZ)
    {
        if (IsKnownIdentity())
        {
            SetScaleAtMatrix(scaleX, scaleY, scaleZ, centerX, centerY, centerZ);
            return;
        }

        float shiftX = centerX - centerX * scaleX;
        float shiftY = centerY - centerY * scaleY;
        float shiftZ = centerZ - centerZ * scaleZ;
        _offsetX += _m11 * shiftX + _m21 * shiftY + _m31 * shiftZ;
        _offsetY += _m12 * shiftX + _m22 * shiftY + _m32 * shiftZ;
        _offsetZ += _m13 * shiftX + _m23 * shiftY + _m33 * shiftZ;
        _m44 += _m14 * shiftX + _m24 * shiftY + _m34 * shiftZ;
        _m11 *= scaleX;
        _m12 *= scaleX;
        _m13 *= scaleX;
        _m14 *= scaleX;
        _m21 *= scaleY;
        _m22 *= scaleY;
        _m23 *= scaleY;
        _m24 *= scaleY;
        _m31 *= scaleZ;
        _m32 *= scaleZ;
        _m33 *= scaleZ;
        _m34 *= scaleZ;
    }

    /// <summary>
    /// Z shear in row-vector form: r and g pass through, and b' = b + shearX * r + shearY * g.
    /// Shearing by the negated pair cancels it exactly, which HueRotation relies on.
    /// </summary>
    internal void SetShearZMatrix(float shearX, float shearY)
    {
        _m11 = 1f;
        _m13 = shearX;
        _m22 = 1f;
        _m23 = shearY;
        _m33 = 1f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Appends the shear after the current transform; ShearZPrepend applies it to the input
    /// instead.
    /// </summary>
    public void ShearZ(float shearX, float shearY)
    {
        if (IsKnownIdentity())
        {
            SetShearZMatrix(shearX, shearY);
            return;
        }

        ColorMatrix shear = Identity;
        shear.SetShearZMatrix(shearX, shearY);
        Append(shear);
    }

    public void ShearZPrepend(float shearX, float shearY)
    {
        if (IsKnownIdentity())
        {
            SetShearZMatrix(shearX, shearY);
            return;
        }

        ColorMatrix shear = Identity;
        shear.SetShearZMatrix(shearX, shearY);
        Prepend(shear);
    }

    /// <summary>
    /// Radian overloads feed the cosine and sine overloads below; the public Rotate methods compute
    /// cosine and sine themselves.
    /// </summary>
    internal void SetRotationXMatrix(double radians)
    {
        var cosine = (float)Math.Cos(radians);
        float sine = (float)Math.Sin(radians);
        SetRotationXMatrix(cosine, sine);
    }

    internal void SetRotationYMatrix(double radians)
    {
        var cosine = (float)Math.Cos(radians);
        float sine = (float)Math.Sin(radians);
        SetRotationYMatrix(cosine, sine);
    }

    internal void SetRotationZMatrix(double radians)
    {
        var cosine = (float)Math.Cos(radians);
        float sine = (float)Math.Sin(radians);
        SetRotationZMatrix(cosine, sine);
    }

    /// <summary>
    /// Rotation that keeps r: g' = g cos - b sin and b' = g sin + b cos. All four diagonal entries
    /// are written because a default struct's raw diagonal is zero.
    /// </summary>
    internal void SetRotationXMatrix(float cosine, float sine)
    {
        _m11 = 1f;
        _m22 = cosine;
        _m23 = sine;
        _m32 = -sine;
        _m33 = cosine;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Rotation that keeps g: r' = r cos + b sin and b' = b cos - r sin.
    /// </summary>
    internal void SetRotationYMatrix(float cosine, float sine)
    {
        _m11 = cosine;
        _m13 = -sine;
        _m22 = 1f;
        _m31 = sine;
        _m33 = cosine;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// Rotation that keeps b: r' = r cos - g sin and g' = r sin + g cos; with cosine 0 and sine 1,
    /// (1, 0, 0) becomes (0, 1, 0).
    /// </summary>
    internal void SetRotationZMatrix(float cosine, float sine)
    {
        _m11 = cosine;
        _m12 = sine;
        _m21 = -sine;
        _m22 = cosine;
        _m33 = 1f;
        _m44 = 1f;
        SetKnownIdentity(false);
    }

    /// <summary>
    /// The angle is reduced with %, which keeps its sign (-450 gives -90, 370 gives 10), then
    /// scaled by the constant before Math.Cos and Math.Sin. Cosine and sine are computed before the
    /// identity test because both paths use them; the other Rotate methods follow the same steps.
    /// </summary>
    public void RotateX(double angle)
    {
        angle %= 360.0;
        angle *= 1.7453292519943295E-2;
        var cosine = (float)Math.Cos(angle);
        float sine = (float)Math.Sin(angle);
        if (IsKnownIdentity())
        {
            SetRotationXMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationXMatrix(cosine, sine);
        Append(rotation);
    }

    public void RotateXPrepend(double angle)
    {
        angle %= 360.0;
        angle *= 1.7453292519943295E-2;
        var cosine = (float)Math.Cos(angle);
        float sine = (float)Math.Sin(angle);
        if (IsKnownIdentity())
        {
            SetRotationXMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationXMatrix(cosine, sine);
        Prepend(rotation);
    }

    public void RotateY(double angle)
    {
        angle %= 360.0;
        angle *= 1.7453292519943295E-2;
        var cosine = (float)Math.Cos(angle);
        float sine = (float)Math.Sin(angle);
        if (IsKnownIdentity())
        {
            SetRotationYMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationYMatrix(cosine, sine);
        Append(rotation);
    }

    public void RotateYPrepend(double angle)
    {
        angle %= 360.0;
        angle *= 1.7453292519943295E-2;
        var cosine = (float)Math.Cos(angle);
        float sine = (float)Math.Sin(angle);
        if (IsKnownIdentity())
        {
            SetRotationYMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationYMatrix(cosine, sine);
        Prepend(rotation);
    }

    public void RotateZ(double angle)
    {
        angle %= 360.0;
        angle *= 1.7453292519943295E-2;
        var cosine = (float)Math.Cos(angle);
        float sine = (float)Math.Sin(angle);
        if (IsKnownIdentity())
        {
            SetRotationZMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationZMatrix(cosine, sine);
        Append(rotation);
    }

    public void RotateZPrepend(double angle)
    {
        angle %= 360.0;
        angle *= 1.7453292519943295E-2;
        var cosine = (float)Math.Cos(angle);
        float sine = (float)Math.Sin(angle);
        if (IsKnownIdentity())
        {
            SetRotationZMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationZMatrix(cosine, sine);
        Prepend(rotation);
    }

    /// <summary>
    /// Variants that take a precomputed cosine and sine; the hue rotations use them for axis turns
    /// given by square-root ratios.
    /// </summary>
    internal void RotateXCosSin(float cosine, float sine)
    {
        if (IsKnownIdentity())
        {
            SetRotationXMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationXMatrix(cosine, sine);
        Append(rotation);
    }

    internal void RotateXCosSinPrepend(float cosine, float sine)
    {
        if (IsKnownIdentity())
        {
            SetRotationXMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationXMatrix(cosine, sine);
        Prepend(rotation);
    }

    internal void RotateYCosSin(float cosine, float sine)
    {
        if (IsKnownIdentity())
        {
            SetRotationYMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationYMatrix(cosine, sine);
        Append(rotation);
    }

    internal void RotateYCosSinPrepend(float cosine, float sine)
    {
        if (IsKnownIdentity())
        {
            SetRotationYMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationYMatrix(cosine, sine);
        Prepend(rotation);
    }

    internal void RotateZCosSin(float cosine, float sine)
    {
        if (IsKnownIdentity())
        {
            SetRotationZMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationZMatrix(cosine, sine);
        Append(rotation);
    }

    internal void RotateZCosSinPrepend(float cosine, float sine)
    {
        if (IsKnownIdentity())
        {
            SetRotationZMatrix(cosine, sine);
            return;
        }

        ColorMatrix rotation = Identity;
        rotation.SetRotationZMatrix(cosine, sine);
        Prepend(rotation);
    }

    /// <summary>
    /// Rotates hue by turning around the gray axis. X and Y rotations carry (1, 1, 1) onto the b
    /// axis, RotateZ turns around that axis, and the inverse Y and X rotations, in reverse order,
    /// bring it back. Grays therefore come out unchanged.
    /// </summary>
    public void SimpleHueRotation(float angle)
    {
        ColorMatrix hueRotation = Identity;
        var sqrt2 = (float)Math.Sqrt(2.0);
        float axisLength = sqrt2;
        float sineX = 1f / axisLength;
        var cosine = 1f / axisLength;
        // Cosine and sine of 1 / sqrt(2) take (1, 1, 1) to (1, 0, 1.414); hueRotation is still
        // flagged here, so this call writes the rotation directly.
        hueRotation.RotateXCosSin(cosine, sineX);
        axisLength = (float)Math.Sqrt(3.0);
        // Sine -1 / sqrt(3) and cosine sqrt(2) / sqrt(3) then take (1, 0, 1.414) to (0, 0, 1.732).
        float sineY = -1f / axisLength;
        float cosineY = sqrt2 / axisLength;
        hueRotation.RotateYCosSin(cosineY, sineY);
        hueRotation.RotateZ(angle);
        // Negating only the sine gives the inverse rotation, and the inverses come in reverse
        // order so the axis returns to (1, 1, 1).
        hueRotation.RotateYCosSin(cosineY, -sineY);
        hueRotation.RotateXCosSin(cosine, -sineX);
        Append(hueRotation);
    }

    /// <summary>
    /// Builds the rotation on a fresh identity and prepends it, so it acts on colours before the
    /// existing transform.
    /// </summary>
    public void SimpleHueRotationPrepend(float angle)
    {
        ColorMatrix hueRotation = Identity;
        hueRotation.SimpleHueRotation(angle);
        Prepend(hueRotation);
    }

    /// <summary>
    /// Same axis turns as SimpleHueRotation, with one more step: the luminance weights are passed
    /// through the two turns, and a Z shear built from their ratios is applied before the Z
    /// rotation and removed after it.
    /// </summary>
    public void HueRotation(float angle)
    {
        ColorMatrix hueRotation = Identity;
        var sqrt2 = (float)Math.Sqrt(2.0);
        float axisLength = sqrt2;
        float sineX = 1f / axisLength;
        var cosine = 1f / axisLength;
        hueRotation.RotateXCosSin(cosine, sineX);
        axisLength = (float)Math.Sqrt(3.0);
        float sineY = -1f / axisLength;
        float cosineY = sqrt2 / axisLength;
        hueRotation.RotateYCosSin(cosineY, sineY);
        float lumX = c_RLum;
        float lumY = c_GLum;
        float lumZ = c_BLum;
        // The weights go through the partial matrix as a point; it is affine with zero offsets, so
        // this is the plain product. Their Z component is (0.3086 + 0.6094 + 0.082) / sqrt(3) ≈
        // 0.577, so the divisions below have a nonzero denominator.
        hueRotation.TransformPoint(ref lumX, ref lumY, ref lumZ);
        float shearX = lumX / lumZ;
        float shearY = lumY / lumZ;
        hueRotation.ShearZ(shearX, shearY);
        hueRotation.RotateZ(angle);
        // The negated shear cancels the first one, leaving the Z rotation between the two shears
        // before the axis turns are undone.
        hueRotation.ShearZ(-shearX, -shearY);
        hueRotation.RotateYCosSin(cosineY, -sineY);
        hueRotation.RotateXCosSin(cosine, -sineX);
        Append(hueRotation);
    }

    public void HueRotationPrepend(float angle)
    {
        ColorMatrix hueRotation = Identity;
        hueRotation.HueRotation(angle);
        Prepend(hueRotation);
    }

    /// <summary>
    /// Applies the linear part plus offsets. For a non-affine matrix the result is divided by w
    /// from column 4, and a w of zero gives infinities or NaN. A flagged identity returns without
    /// touching the values.
    /// </summary>
    public void TransformPoint(ref float r, ref float g, ref float b)
    {
        if (IsKnownIdentity())
        {
            return;
        }

        float red = r;
        float green = g;
        float blue = b;
        r = red * _m11 + green * _m21 + blue * _m31 + _offsetX;
        g = red * _m12 + green * _m22 + blue * _m32 + _offsetY;
        b = red * _m13 + green * _m23 + blue * _m33 + _offsetZ;
        if (!IsAffine)
        {
            float w = red * _m14 + green * _m24 + blue * _m34 + _m44;
            r /= w;
            g /= w;
            b /= w;
        }
    }

    /// <summary>
    /// Four-component form: alpha scales the offset row, the fourth output comes from column 4, and
    /// nothing is divided. With alpha 1 and an affine matrix, it matches the three-component result
    /// and leaves alpha at 1.
    /// </summary>
    public void TransformPoint(ref float r, ref float g, ref float b, ref float a)
    {
        if (IsKnownIdentity())
        {
            return;
        }

        float red = r;
        float green = g;
        float blue = b;
        float alpha = a;
        r = red * _m11 + green * _m21 + blue * _m31 + alpha * _offsetX;
        g = red * _m12 + green * _m22 + blue * _m32 + alpha * _offsetY;
        b = red * _m13 + green * _m23 + blue * _m33 + alpha * _offsetZ;
        a = red * _m14 + green * _m24 + blue * _m34 + alpha * _m44;
    }

    /// <summary>
    /// Uses the 3x3 part only: offsets and column 4 are ignored, so an Offset call has no effect on
    /// this result.
    /// </summary>
    public System.float3 Transform(System.float3 xyz)
    {
        if (IsKnownIdentity()) return xyz;
        return new System.float3(
            xyz.X * _m11 + xyz.Y * _m21 + xyz.Z * _m31,
            xyz.X * _m12 + xyz.Y * _m22 + xyz.Z * _m32,
            xyz.X * _m13 + xyz.Y * _m23 + xyz.Z * _m33);
    }

    public XYZ Transform(XYZ xyz)
    {
        if (IsKnownIdentity()) return xyz;
        return new XYZ(
            xyz.X * _m11 + xyz.Y * _m21 + xyz.Z * _m31,
            xyz.X * _m12 + xyz.Y * _m22 + xyz.Z * _m32,
            xyz.X * _m13 + xyz.Y * _m23 + xyz.Z * _m33);
    }

    /// <summary>
    /// Uses the 3x3 part only, like Transform; the adaptation methods use it to take white points
    /// into the Bradford space.
    /// </summary>
    public void TransformVector(ref float r, ref float g, ref float b)
    {
        if (IsKnownIdentity())
        {
            return;
        }

        float red = r;
        float green = g;
        float blue = b;
        r = red * _m11 + green * _m21 + blue * _m31;
        g = red * _m12 + green * _m22 + blue * _m32;
        b = red * _m13 + green * _m23 + blue * _m33;
    }

    /// <summary>
    /// Double overload: the float entries are widened, so the sums are done in double.
    /// </summary>
    public void TransformVector(ref double r, ref double g, ref double b)
    {
        if (IsKnownIdentity())
        {
            return;
        }

        var red = r;
        var green = g;
        var blue = b;
        r = red * _m11 + green * _m21 + blue * _m31;
        g = red * _m12 + green * _m22 + blue * _m32;
        b = red * _m13 + green * _m23 + blue * _m33;
    }

    /// <summary>
    /// s_identity is created first, then the two cone matrices, and only then their inverses,
    /// because Inverse reads s_Bradford and s_VonKries and needs them assigned.
    /// </summary>
    static ColorMatrix()
    {
        s_identity = CreateIdentity();
        s_Bradford = new ColorMatrix(0.8951f, -0.7502f, 0.0389f, 0f, 0.2664f, 1.7135f, -0.0685f, 0f,
            -0.1614f, 0.0367f, 1.0296f, 0f, 0f, 0f, 0f, 1f);
        s_VonKries = new ColorMatrix(0.40024f, -0.2263f, 0f, 0f, 0.7076f, 1.16532f, 0f, 0f,
            -0.08081f, 0.0457f, 0.91822f, 0f, 0f, 0f, 0f, 1f);
        s_InvBradford = s_Bradford.Inverse();
        s_InvVonSkies = s_VonKries.Inverse();
    }
}
