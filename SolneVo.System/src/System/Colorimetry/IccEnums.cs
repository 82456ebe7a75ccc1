namespace System.Colorimetry
{
    /// <summary>
    /// ICC tag type signatures (the four characters at the start of a tag's data), plus Matrix,
    /// Clut and mBB for the kind of transform a profile carries.
    /// </summary>
    public enum ProfileType : uint
    {
        Chromaticity = 0x6368726D,          // 'chrm'
        ColorantOrder = 0x636C726F,         // 'clro'
        ColorantTable = 0x636C7274,         // 'clrt'
        Curve = 0x63757276,                 // 'curv'
        Data = 0x64617461,                  // 'data'
        DateTime = 0x6474696D,              // 'dtim'
        Lut16 = 0x6D667432,                 // 'mft2'
        Lut8 = 0x6D667431,                  // 'mft1'
        LutAtoB = 0x6D414220,               // 'mAB '
        LutBtoA = 0x6D424120,               // 'mBA '
        Measurement = 0x6D656173,           // 'meas'
        MultiLocalizedUnicode = 0x6D6C7563, // 'mluc'
        MultiProcessElement = 0x6D706574,   // 'mpet'
        NamedColor2 = 0x6E636C32,           // 'ncl2'
        ParametricCurve = 0x70617261,       // 'para'
        S15Fixed16Array = 0x73663332,       // 'sf32'
        Signature = 0x73696720,             // 'sig '
        Text = 0x74657874,                  // 'text'
        TextDescription = 0x64657363,       // 'desc'
        U16Fixed16Array = 0x75663332,       // 'uf32'
        UInt16Array = 0x75693136,           // 'ui16'
        UInt32Array = 0x75693332,           // 'ui32'
        UInt64Array = 0x75693634,           // 'ui64'
        UInt8Array = 0x75693038,            // 'ui08'
        ViewingConditions = 0x76696577,     // 'view'
        XYZ = 0x58595A20,                   // 'XYZ '
        Matrix = 0x6D617466,                // 'matf'
        Clut = 0x636C7574,                  // 'clut'
        mBB = 0x6D424220,                   // 'mBB '
    }

    /// <summary>
    /// ICC tag signatures of the tag table.
    /// </summary>
    public enum ProfileTag : uint
    {
        AToB0 = 0x41324230,                 // 'A2B0'
        AToB1 = 0x41324231,                 // 'A2B1'
        AToB2 = 0x41324232,                 // 'A2B2'
        BlueMatrixColor = 0x6258595A,       // 'bXYZ'
        BlueTRC = 0x62545243,               // 'bTRC'
        BToA0 = 0x42324130,                 // 'B2A0'
        BToA1 = 0x42324131,                 // 'B2A1'
        BToA2 = 0x42324132,                 // 'B2A2'
        CalibrationDateTime = 0x63616C74,   // 'calt'
        CharTarget = 0x74617267,            // 'targ'
        ChromaticAdaptation = 0x63686164,   // 'chad'
        Chromaticity = 0x6368726D,          // 'chrm'
        ColorantOrder = 0x636C726F,         // 'clro'
        ColorantTable = 0x636C7274,         // 'clrt'
        Copyright = 0x63707274,             // 'cprt'
        DeviceMfgDesc = 0x646D6E64,         // 'dmnd'
        DeviceModelDesc = 0x646D6464,       // 'dmdd'
        Gamut = 0x67616D74,                 // 'gamt'
        GrayTRC = 0x6B545243,               // 'kTRC'
        GreenMatrixColor = 0x6758595A,      // 'gXYZ'
        GreenTRC = 0x67545243,              // 'gTRC'
        Luminance = 0x6C756D69,             // 'lumi'
        Measurement = 0x6D656173,           // 'meas'
        MediaBlackPoint = 0x626B7074,       // 'bkpt'
        MediaWhitePoint = 0x77747074,       // 'wtpt'
        NamedColor2 = 0x6E636C32,           // 'ncl2'
        OutputResponse = 0x72657370,        // 'resp'
        Preview0 = 0x70726530,              // 'pre0'
        Preview1 = 0x70726531,              // 'pre1'
        Preview2 = 0x70726532,              // 'pre2'
        ProfileDescription = 0x64657363,    // 'desc'
        RedMatrixColor = 0x7258595A,        // 'rXYZ'
        RedTRC = 0x72545243,                // 'rTRC'
        Technology = 0x74656368,            // 'tech'
        ViewingCondDesc = 0x76756564,       // 'vued'
        ViewingConditions = 0x76696577,     // 'view'
    }

    /// <summary>
    /// ICC data colour space signatures (header bytes 16 and 20).
    /// </summary>
    public enum ColorSpaceSignature : uint
    {
        XYZData = 0x58595A20,               // 'XYZ '
        labData = 0x4C616220,               // 'Lab '
        luvData = 0x4C757620,               // 'Luv '
        YCbCrData = 0x59436272,             // 'YCbr'
        YxyData = 0x59787920,               // 'Yxy '
        rgbData = 0x52474220,               // 'RGB '
        grayData = 0x47524159,              // 'GRAY'
        hsvData = 0x48535620,               // 'HSV '
        hlsData = 0x484C5320,               // 'HLS '
        cmykData = 0x434D594B,              // 'CMYK'
        cmyData = 0x434D5920,               // 'CMY '
        color2Data = 0x32434C52,            // '2CLR'
        color3Data = 0x33434C52,            // '3CLR'
        color4Data = 0x34434C52,            // '4CLR'
        color5Data = 0x35434C52,            // '5CLR'
        color6Data = 0x36434C52,            // '6CLR'
        color7Data = 0x37434C52,            // '7CLR'
        color8Data = 0x38434C52,            // '8CLR'
        color9Data = 0x39434C52,            // '9CLR'
        color10Data = 0x41434C52,           // 'ACLR'
        color11Data = 0x42434C52,           // 'BCLR'
        color12Data = 0x43434C52,           // 'CCLR'
        color13Data = 0x44434C52,           // 'DCLR'
        color14Data = 0x45434C52,           // 'ECLR'
        color15Data = 0x46434C52,           // 'FCLR'
    }

    /// <summary>
    /// ICC profile/device class signatures (header byte 12).
    /// </summary>
    public enum DeviceClassEnum : uint
    {
        InputDevice = 0x73636E72,           // 'scnr'
        DisplayDevice = 0x6D6E7472,         // 'mntr'
        OutputDevice = 0x70727472,          // 'prtr'
        DeviceLink = 0x6C696E6B,            // 'link'
        ColorSpaceConversion = 0x73706163,  // 'spac'
        Abstract = 0x61627374,              // 'abst'
        NamedColor = 0x6E6D636C,            // 'nmcl'
    }

    /// <summary>
    /// Profile flags (header byte 44).
    /// </summary>
    [Flags]
    public enum ProfileFlags : uint
    {
        None = 0,
        Embedded = 1,
        NotIndependent = 2,
    }

    /// <summary>
    /// Device attributes (header byte 56).
    /// </summary>
    [Flags]
    public enum ProfileAttributes : ulong
    {
        None = 0,
        Transparency = 1,
        Matte = 2,
        MediaNegative = 4,
        BlackAndWhite = 8,
    }

    /// <summary>
    /// Rendering intent (header byte 64).
    /// </summary>
    public enum ProfileRenderingIntent : uint
    {
        Perceptual = 0,
        RelativeColorimetric = 1,
        Saturation = 2,
        AbsoluteColorimetric = 3,
    }

    /// <summary>
    /// Parametric curve function types of the 'para' tag type. Identity is no stored type: it is
    /// what a curve holds before a function type is set.
    /// </summary>
    public enum FunctionTypeEnum : ushort
    {
        Gamma = 0,
        H1 = 1,
        H2 = 2,
        H3 = 3,
        H4 = 4,
        Identity = 0xFFFF,
    }

    /// <summary>
    /// Which parts of a lutAtoB tag are present, in processing order.
    /// </summary>
    public enum LutAToBType
    {
        B,
        M_Matrix_B,
        A_CLUT_B,
        A_CLUT_M_Matrix_B,
    }

    /// <summary>
    /// Which parts of a lutBtoA tag are present, in processing order.
    /// </summary>
    public enum LutBToAType
    {
        B,
        B_Matrix_M,
        B_CLUT_A,
        B_CLUT_M_Matrix_A,
    }
}
