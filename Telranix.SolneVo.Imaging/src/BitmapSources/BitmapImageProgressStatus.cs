namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Loading stage reported by BitmapImageEx.ProgressChanged. For RAW files the stage is the
    /// LibRaw progress flag handed to the progress callback; the last stages and the reading stage
    /// of other formats are BitmapImageEx's own. The callers of the modules give the stages
    /// different names, so most stages have several names.
    /// </summary>
    public enum BitmapImageProgressStatus
    {
        /// <summary>RAW stage 1: LIBRAW_PROGRESS_OPEN.</summary>
        Prestart = 1 << 0,
        DecodeStart = Prestart,
        MetadataAnalysisCompleted = Prestart,
        DecodingRaw = Prestart,

        /// <summary>RAW stage 2: LIBRAW_PROGRESS_IDENTIFY.</summary>
        LoadIME = 1 << 1,
        DecodeRgbConverting = LoadIME,
        MetadataLoaded = LoadIME,
        DemosaicingRaw = LoadIME,

        /// <summary>RAW stage 3: LIBRAW_PROGRESS_LOAD_RAW (unpacking).</summary>
        PostInit = 1 << 3,
        DecodeUnpacking = PostInit,
        MetadataLocated = PostInit,
        ConvertingColorSpace = PostInit,

        /// <summary>RAW stage 4: LIBRAW_PROGRESS_INTERPOLATE (demosaicing).</summary>
        RawDecoding = 1 << 11,
        DecodeDemosaicing = RawDecoding,
        RawDecoded = RawDecoding,
        Dequantizing = RawDecoding,

        /// <summary>RAW stage 5: LIBRAW_PROGRESS_CONVERT_RGB.</summary>
        Finalize = 1 << 17,
        DecodeColorConversion = Finalize,
        RawConverted = Finalize,
        HueSatLum = Finalize,

        /// <summary>Preprocessing of the decoded pixels (RAW stage 6, second stage of other formats).</summary>
        PROGRESS_PREPROCESS = 1 << 24,
        Preprocessing = PROGRESS_PREPROCESS,
        ColorProfileProcessed = PROGRESS_PREPROCESS,
        NoiseBiletralFilter = PROGRESS_PREPROCESS,
        EmbeddedThumbnail = PROGRESS_PREPROCESS,

        /// <summary>Colour transform and final pixels (RAW stage 7, last stage of other formats).</summary>
        Finalized = 1 << 25,
        ColorTransforming = Finalized,
        ColorConverted = Finalized,
        ToneCurve = Finalized,
        ExifRotation = Finalized,

        /// <summary>Reading and decoding the file (first stage of formats other than RAW).</summary>
        PROGRESS_READ = 1 << 26,
        Decoding = PROGRESS_READ,
        PixelsLoaded = PROGRESS_READ,
        DecodingGeneric = PROGRESS_READ,

        /// <summary>Name used by one caller for the reading stage; not reported by BitmapImageEx.</summary>
        ReadingFromFile = 1 << 27
    }
}
