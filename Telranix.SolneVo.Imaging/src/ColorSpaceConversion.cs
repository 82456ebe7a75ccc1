using System;
using System.Colorimetry;
using Telranix.SolneVo.Core;


namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Function which maps an input value to an output value through an ICC curve.
    /// </summary>
    public class icc_curve_1d_function : dng_1d_function
    {
        /// <summary>
        /// The curve is applied in single precision, so the double input is narrowed to float.
        /// </summary>
        IccCurve _curve { get; set; }

        public icc_curve_1d_function(IccCurve curve)
        {
            _curve = curve;
        }

        public override double Evaluate(double x)
        {
            return _curve.Apply((float)x);
        }
    }

    /// <summary>
    /// Thrown when a colour matrix has no inverse.
    /// </summary>
    public class MatrixNotInvertibleException : SolneVoException
    {
        public MatrixNotInvertibleException()
        { }

        public MatrixNotInvertibleException(string message, Exception innerException = null)
            : base(message, innerException)
        { }
    }
}
