/*
 * Holds the parameters shared by the fisheye and perspective lens models: focal lengths, image
 * center, two radial distortion coefficients, and the mean error and standard deviation of the
 * model fit. Every value except RadialDistortParam1 is nullable, and null marks a value the
 * profile does not provide. The MultiplyAdd helpers inherited from ModelBase let subclasses blend
 * these fields.
 */
namespace Telranix.SolneVo.Imaging
{
    public class DistortionModel: ModelBase
    {
        public double? FocalLengthX
        {
            get => _focalLengthX;
            set => _focalLengthX = value;
        }
        private double? _focalLengthX;

        public double? FocalLengthY
        {
            get => _focalLengthY;
            set => _focalLengthY = value;
        }
        private double? _focalLengthY;

        public double? ImageXCenter
        {
            get => _imageXCenter;
            set => _imageXCenter = value;
        }
        private double? _imageXCenter;

        public double? ImageYCenter
        {
            get => _imageYCenter;
            set => _imageYCenter = value;
        }
        private double? _imageYCenter;

        /// <summary>
        /// Being a plain double, it reads 0 until set, and blending picks the non-nullable
        /// MultiplyAdd overload, so it always accumulates, e.g. 0 + 0.1 × 0.5 = 0.05.
        /// </summary>
        public double RadialDistortParam1
        {
            get => _radialDistortParam1;
            set => _radialDistortParam1 = value;
        }
        // No nullable, its a leftover from Lensfun
        private double _radialDistortParam1;

        public double? RadialDistortParam2
        {
            get => _radialDistortParam2;
            set => _radialDistortParam2 = value;
        }
        private double? _radialDistortParam2;

        /// <summary>
        /// Model fit quality - mean error
        /// </summary>
        public double? ResidualMeanError
        {
            get => _ResidualMeanError;
            set => _ResidualMeanError = value;
        }
        private double? _ResidualMeanError;

        /// <summary>
        /// Model fit quality - standard deviation
        /// </summary>
        public double? ResidualStandardDeviation
        {
            get => _ResidualStandardDeviation;
            set => _ResidualStandardDeviation = value;
        }
        private double? _ResidualStandardDeviation;
    }
}
