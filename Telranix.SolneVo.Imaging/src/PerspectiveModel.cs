/*
 * Describes a perspective lens profile: the shared distortion fields plus a third radial
 * coefficient, two tangential coefficients, a scale factor and optional vignetting and chromatic
 * sub-models. AddWeighted accumulates another perspective model into this one as this + source × s
 * for each field, so a fresh instance fed each source with its weight ends up holding the weighted
 * sum. Version is set to 2 on construction and is not part of the blend.
 */
namespace Telranix.SolneVo.Imaging
{
    public class PerspectiveModel: DistortionModel
    {
        public PerspectiveModel()
        {
            Version = 2;
        }

        public int Version
        {
            get => _version;
            set => _version = value;
        }
        private int _version;

        public double? RadialDistortParam3
        {
            get => _radialDistortParam3;
            set => _radialDistortParam3 = value;
        }
        private double? _radialDistortParam3;

        public double? TangentialDistortParam1
        {
            get => _tDist1;
            set => _tDist1 = value;
        }
        private double? _tDist1;

        public double? TangentialDistortParam2
        {
            get => _tDist2;
            set => _tDist2 = value;
        }
        private double? _tDist2;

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
        /// The source must not be null, since its members are read directly. For example,
        /// ScaleFactor on a fresh target fed 1.0 and 1.2 at weight 0.5 each goes from null to 0.5
        /// to 1.1.
        /// </summary>
        public void AddWeighted(PerspectiveModel model, double s)
        {
            FocalLengthX = MultiplyAdd(FocalLengthX, model.FocalLengthX, s);
            FocalLengthY = MultiplyAdd(FocalLengthY, model.FocalLengthY, s);
            ImageXCenter = MultiplyAdd(ImageXCenter, model.ImageXCenter, s);
            ImageYCenter = MultiplyAdd(ImageYCenter, model.ImageYCenter, s);
            ScaleFactor = MultiplyAdd(ScaleFactor, model.ScaleFactor, s);
            ResidualMeanError = MultiplyAdd(ResidualMeanError, model.ResidualMeanError, s);
            ResidualStandardDeviation = MultiplyAdd(ResidualStandardDeviation, model.ResidualStandardDeviation, s);
            // Only RadialDistortParam1 uses the non-nullable overload, so it accumulates from 0
            // even when no source sets it. The other parameters stay null until some source
            // provides them.
            RadialDistortParam1 = MultiplyAdd(RadialDistortParam1, model.RadialDistortParam1, s);
            RadialDistortParam2 = MultiplyAdd(RadialDistortParam2, model.RadialDistortParam2, s);
            // A source without a coefficient adds nothing, e.g. a TangentialDistortParam1 of 0.002
            // present in only one of two 0.5-weighted sources ends at 0.001.
            RadialDistortParam3 = MultiplyAdd(RadialDistortParam3, model.RadialDistortParam3, s);
            TangentialDistortParam1 = MultiplyAdd(TangentialDistortParam1, model.TangentialDistortParam1, s);
            TangentialDistortParam2 = MultiplyAdd(TangentialDistortParam2, model.TangentialDistortParam2, s);

            // Each sub-model is created only when a source carries one, and it then takes s times
            // that source's values through its own AddWeighted. Sub-models absent from every
            // source remain null.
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
