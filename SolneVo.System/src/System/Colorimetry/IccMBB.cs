namespace System.Colorimetry
{
    // *** Curve'n Matrix struct ***
    // 1. array of curves
    // 2. one 3xN or Nx3 matrix
    // 3. array of curves

    /// <summary>
    /// Manage ICC v4+ MBB TagTypes : A curve and/or CLUT and/or M matrix and/or B curve
    /// Warning : When used as MToS, some structure components can be NULL !
    /// </summary>
    public class IccMBB
    {
        /// <summary>
        /// Defaults to false and is exposed through SwapMBCurves.
        /// </summary>
        protected bool m_bUseMCurvesAsBCurves; // true for M > B operation, false for B > M operation
        protected byte m_nInput;
        protected byte m_nOutput;
        protected ColorSpaceSignature m_csInput;
        protected ColorSpaceSignature m_csOutput;

        public IccMBB()
        {
            // The direction is input by default, so IsInputB is true unless a subclass overrides
            // IsInputMatrix.
            m_bInputMatrix = true;
        }

        /// <summary>
        /// Specifies one-dimensional curves that are applied to the input channels of a device or PCS before either the CLUT processing for
        /// AToBn Lut TagTypes or the matrix processing in the case of the AToBn Lut TagTypes.
        /// </summary>
        public IccCurve[] CurvesA;

        /// <summary>
        /// Allocate the B curves if they do not exist yet and return them.
        /// </summary>
        protected IccCurve[] NewCurvesB()
        {
            // An existing array is returned as it is, even if Init has since changed the channel
            // counts.
            if (CurvesB != null) return CurvesB;
            // The count depends on direction: input channels when IsInputB, output channels
            // otherwise. Init must run first, or the array has zero length.
            int nbCurves = IsInputB ? m_nInput : m_nOutput;
            CurvesB = new IccCurve[nbCurves];
            return CurvesB;
        }
        /// <summary>
        /// CLUT	the color lookup table
        /// </summary>
        public IccCLUT CLUT;
        /// <summary>
        /// Specifies the 4 x 3 Matrix
        /// </summary>
        public IccMatrix Matrix;
        /// <summary>
        /// curves are applied to the input channels of a device or PCS after the matrix processing for the AToBn Lut TagTypes or before the
        /// matrix processing in the case of the BToAn Lut TagTypes
        /// </summary>
        public IccCurve[] CurvesM;
        /// <summary>
        /// Special curves Applied after matrix value if matrix curves exist.
        /// </summary>
        public IccCurve[] CurvesB;

        /// <summary>
        /// [virtual:Lut] bits number generate. Lut16 >= 2
        /// </summary>
        public virtual byte Precision
        {
            get { return 2; }
        }

        /// <summary>
        /// [virtual:Lut] order of operations (S Matrix B) or ([B Matrix S])
        /// </summary>
        public virtual bool IsInputMatrix
        {
            get { return m_bInputMatrix; }
        }
        protected bool m_bInputMatrix;

        /// <summary>
        /// [virtual:Lut] works with legacy PCS (or if not, uses Lab PCS
        /// </summary>
        public virtual bool UseLegacyPCS
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if Lut is input (S Matrix B)
        /// </summary>
        public bool IsInputB
        {
            // This follows the virtual IsInputMatrix, so overriding it also changes how many B
            // curves NewCurvesB allocates.
            get { return IsInputMatrix; }
        }

        /// <summary>
        /// True when M curves are used as B curves
        /// </summary>
        public bool SwapMBCurves
        {
            get { return m_bUseMCurvesAsBCurves; }
        }

        /// <summary>
        /// Sets the channel counts used to size B curves. Arrays that are already allocated are not
        /// resized.
        /// </summary>
        public void Init(byte nInputChannels, byte nOutputChannels)
        {
            m_nInput = nInputChannels;
            m_nOutput = nOutputChannels;
        }
        /// <summary>
        /// Number of channels in the profile and type data
        /// </summary>
        public int InputChannels
        {
            get { return m_nInput; }
        }
        /// <summary>
        /// Number of channels out the profile and type data
        /// </summary>
        public int OutputChannels
        {
            get { return m_nOutput; }
        }

        /// <summary>
        /// Describe the lut
        /// </summary>
        public virtual string Describe()
        {
            return "";
        }

        /// <summary>
        /// Set color spaces
        /// </summary>
        public virtual void SetColorSpaces(ColorSpaceSignature csInput, ColorSpaceSignature csOutput)
        {
            m_csInput = csInput;
            m_csOutput = csOutput;
        }
        public ColorSpaceSignature CsInput
        {
            get { return m_csInput; }
        }

        public ColorSpaceSignature CsOutput
        {
            get { return m_csOutput; }
        }
    }
}
