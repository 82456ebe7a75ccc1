/*
 * Describes a fisheye lens profile: the shared distortion fields plus a scale factor and optional
 * vignetting and chromatic sub-models. AddWeighted folds another fisheye model into this one field
 * by field as this + source × s, so calling it once per source on a fresh instance builds a
 * weighted blend. Nullable fields and sub-models that the source lacks are left as they are, and
 * sub-models missing on this side are created on demand.
 */
namespace Telranix.SolneVo.Imaging
{
    public class FisheyeModel : DistortionModel
    {
        /// <summary>
        /// New instances start at Version 2, and AddWeighted never changes Version, so a blended
        /// model keeps the version of the instance it was built on.
        /// </summary>
        public FisheyeModel()
        {
            Version = 2;
        }

        public int Version
        {
            get => _version;
            set => _version = value;
        }
        private int _version;

        public double? ScaleFactor
        {
            get => _scaleFactor;
            set => _scaleFactor = value;
        }
        private double? _scaleFactor;

        // Only available for Lensfun models
        public VignetteModel VignetteModel
        {
            get => _vignetteModel;
            set => _vignetteModel = value;
        }
        private VignetteModel _vignetteModel;

        // Only available for Lensfun models
        public ChromaticGreenModel ChromaticGreenModel
        {
            get => _chromaticGreenModel;
            set => _chromaticGreenModel = value;
        }
        private ChromaticGreenModel _chromaticGreenModel;

        // Only available for Lensfun models
        public ChromaticRedGreenModel ChromaticRedGreenModel
        {
            get => _chromaticRedGreenModel;
            set => _chromaticRedGreenModel = value;
        }
        private ChromaticRedGreenModel _chromaticRedGreenModel;

        // Only available for Lensfun models
        public ChromaticBlueGreenModel ChromaticBlueGreenModel
        {
            get => _chromaticBlueGreenModel;
            set => _chromaticBlueGreenModel = value;
        }
        private ChromaticBlueGreenModel _chromaticBlueGreenModel;

        /// <summary>
        /// Adds s times each field of another fisheye model, as LensProfile blends profiles.
        /// </summary>
        public void AddWeighted(FisheyeModel model, double s)
        {
            // A null target takes source × s, e.g. null and 1000 with s = 0.25 give 250. A null
            // source leaves the target unchanged, so with two sources at 0.5 where only one holds
            // 1.2, the result is 0.6.
            FocalLengthX = MultiplyAdd(FocalLengthX, model.FocalLengthX, s);
            FocalLengthY = MultiplyAdd(FocalLengthY, model.FocalLengthY, s);
            ImageXCenter = MultiplyAdd(ImageXCenter, model.ImageXCenter, s);
            ImageYCenter = MultiplyAdd(ImageYCenter, model.ImageYCenter, s);
            ScaleFactor = MultiplyAdd(ScaleFactor, model.ScaleFactor, s);
            ResidualMeanError = MultiplyAdd(ResidualMeanError, model.ResidualMeanError, s);
            ResidualStandardDeviation = MultiplyAdd(ResidualStandardDeviation, model.ResidualStandardDeviation, s);
            // RadialDistortParam1 is non-nullable on both sides, so the double overload runs and
            // the value always accumulates from its starting 0.
            RadialDistortParam1 = MultiplyAdd(RadialDistortParam1, model.RadialDistortParam1, s);
            RadialDistortParam2 = MultiplyAdd(RadialDistortParam2, model.RadialDistortParam2, s);

            // A sub-model is constructed here only when the source has one, so this side stays
            // null if no source ever supplies it. The new instance then receives s times the
            // source's values.
            if (model.VignetteModel != null)
            {
                if (VignetteModel == null)
                    VignetteModel = new VignetteModel();

                VignetteModel.AddWeighted(model.VignetteModel, s);
            }

            if (model.ChromaticGreenModel != null)
            {
                if (ChromaticGreenModel == null)
                    ChromaticGreenModel = new ChromaticGreenModel();

                ChromaticGreenModel.AddWeighted(model.ChromaticGreenModel, s);
            }

            if (model.ChromaticRedGreenModel != null)
            {
                if (ChromaticRedGreenModel == null)
                    ChromaticRedGreenModel = new ChromaticRedGreenModel();

                ChromaticRedGreenModel.AddWeighted(model.ChromaticRedGreenModel, s);
            }

            if (model.ChromaticBlueGreenModel != null)
            {
                if (ChromaticBlueGreenModel == null)
                    ChromaticBlueGreenModel = new ChromaticBlueGreenModel();

                ChromaticBlueGreenModel.AddWeighted(model.ChromaticBlueGreenModel, s);
            }
        }
    }
}
