/*
 * Imaging HRESULTs as signed ints. Unchecked casts let codes above 0x7FFFFFFF wrap to negative
 * values; for example, 0x88982F40 becomes -2003292352, so these members compare directly with an
 * int such as Exception.HResult. No member is 0, and 0 is the HRESULT success value, so
 * default(WinCodecError) names nothing. Members are listed alphabetically, not by value.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WinCodecError : int
    {
        /// <summary>
        /// ABORTED, GENERIC_ERROR and NOTIMPLEMENTED reuse generic facility-0 codes, so they also
        /// match the same HRESULTs returned by unrelated COM calls.
        /// </summary>
        WINCODEC_ERR_ABORTED = unchecked((int)0x80004004),
        /// <summary>
        /// ACCESSDENIED, INVALIDPARAMETER, OUTOFMEMORY and VALUEOVERFLOW use facility 7, which
        /// wraps a Win32 error number in the low 16 bits; for example, 0x80070005 carries Win32
        /// code 5.
        /// </summary>
        WINCODEC_ERR_ACCESSDENIED = unchecked((int)0x80070005),
        /// <summary>
        /// Most members share the 0x8898 prefix, facility 0x898, so only the low 16 bits tell them
        /// apart.
        /// </summary>
        WINCODEC_ERR_ALREADYLOCKED = unchecked((int)0x88982F0D),
        WINCODEC_ERR_BADHEADER = unchecked((int)0x88982F61),
        WINCODEC_ERR_BADIMAGE = unchecked((int)0x88982F60),
        WINCODEC_ERR_BADMETADATAHEADER = unchecked((int)0x88982F63),
        WINCODEC_ERR_BADSTREAMDATA = unchecked((int)0x88982F70),
        WINCODEC_ERR_CODECNOTHUMBNAIL = unchecked((int)0x88982F44),
        WINCODEC_ERR_CODECPRESENT = unchecked((int)0x88982F43),
        WINCODEC_ERR_CODECTOOMANYSCANLINES = unchecked((int)0x88982F46),
        WINCODEC_ERR_COMPONENTINITIALIZEFAILURE = unchecked((int)0x88982F8B),
        WINCODEC_ERR_COMPONENTNOTFOUND = unchecked((int)0x88982F50),
        WINCODEC_ERR_DUPLICATEMETADATAPRESENT = unchecked((int)0x88982F8D),
        WINCODEC_ERR_FRAMEMISSING = unchecked((int)0x88982F62),
        WINCODEC_ERR_GENERIC_ERROR = unchecked((int)0x80004005),
        WINCODEC_ERR_IMAGESIZEOUTOFRANGE = unchecked((int)0x88982F51),
        WINCODEC_ERR_INSUFFICIENTBUFFER = unchecked((int)0x88982F8C),
        WINCODEC_ERR_INTERNALERROR = unchecked((int)0x88982F48),
        WINCODEC_ERR_INVALIDPARAMETER = unchecked((int)0x80070057),
        WINCODEC_ERR_INVALIDPROGRESSIVELEVEL = unchecked((int)0x88982F95),
        WINCODEC_ERR_INVALIDQUERYCHARACTER = unchecked((int)0x88982F93),
        WINCODEC_ERR_INVALIDQUERYREQUEST = unchecked((int)0x88982F90),
        WINCODEC_ERR_INVALIDREGISTRATION = unchecked((int)0x88982F8A),
        WINCODEC_ERR_NOTIMPLEMENTED = unchecked((int)0x80004001),
        WINCODEC_ERR_NOTINITIALIZED = unchecked((int)0x88982F0C),
        WINCODEC_ERR_OUTOFMEMORY = unchecked((int)0x8007000E),
        WINCODEC_ERR_PALETTEUNAVAILABLE = unchecked((int)0x88982F45),
        /// <summary>
        /// Same value as HResult.WINCODEC_ERR_PROPERTYNOTFOUND, so either constant matches a
        /// returned property-not-found code.
        /// </summary>
        WINCODEC_ERR_PROPERTYNOTFOUND = unchecked((int)0x88982F40),
        WINCODEC_ERR_PROPERTYNOTSUPPORTED = unchecked((int)0x88982F41),
        WINCODEC_ERR_PROPERTYSIZE = unchecked((int)0x88982F42),
        WINCODEC_ERR_PROPERTYUNEXPECTEDTYPE = unchecked((int)0x88982F8E),
        WINCODEC_ERR_REQUESTONLYVALIDATMETADATAROOT = unchecked((int)0x88982F92),
        WINCODEC_ERR_SOURCERECTDOESNOTMATCHDIMENSIONS = unchecked((int)0x88982F49),
        WINCODEC_ERR_STREAMNOTAVAILABLE = unchecked((int)0x88982F73),
        WINCODEC_ERR_STREAMREAD = unchecked((int)0x88982F72),
        WINCODEC_ERR_STREAMWRITE = unchecked((int)0x88982F71),
        WINCODEC_ERR_TOOMUCHMETADATA = unchecked((int)0x88982F52),
        WINCODEC_ERR_UNEXPECTEDMETADATATYPE = unchecked((int)0x88982F91),
        WINCODEC_ERR_UNEXPECTEDSIZE = unchecked((int)0x88982F8F),
        WINCODEC_ERR_UNKNOWNIMAGEFORMAT = unchecked((int)0x88982F07),
        WINCODEC_ERR_UNSUPPORTEDOPERATION = unchecked((int)0x88982F81),
        WINCODEC_ERR_UNSUPPORTEDPIXELFORMAT = unchecked((int)0x88982F80),
        WINCODEC_ERR_UNSUPPORTEDVERSION = unchecked((int)0x88982F0B),
        WINCODEC_ERR_VALUEOUTOFRANGE = unchecked((int)0x88982F05),
        /// <summary>
        /// Carries Win32 code 0x216 (534) under facility 7.
        /// </summary>
        WINCODEC_ERR_VALUEOVERFLOW = unchecked((int)0x80070216),
        WINCODEC_ERR_WIN32ERROR = unchecked((int)0x88982F94),
        WINCODEC_ERR_WRONGSTATE = unchecked((int)0x88982F04),
    }
}
