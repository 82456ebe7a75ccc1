/*
 * Stores the coefficients and center point of a radial vignette model and evaluates its polynomial
 * gain. dng_vignette_radial_params holds exactly three coefficients and a center whose coordinates
 * IsValid requires to lie in [0, 1], and it can report whether the coefficients are all zero.
 * dng_vignette_radial_function keeps one such parameter object and evaluates 1 + k0·x + k1·x² +
 * k2·x³ as a dng_1d_function.
 */
using System;
using System.Windows;

/*****************************************************************************/
namespace Telranix.SolneVo.Imaging
{
    public class dng_vignette_radial_params
    {
        // Maximum number of params used in vignette model.

        public const uint kNumTerms = 3;
    
        /// <summary>
        /// Coefficients are ordered from the lowest power of the evaluated input upward; see
        /// Evaluate.
        /// </summary>
        public double[] fParams;
        public Point fCenter;

        public dng_vignette_radial_params()
        {
            fParams = new double[kNumTerms];
            // The center defaults to the middle of the unit square, and the three coefficients
            // default to zero, which makes IsNOP true.
            fCenter = new Point(0.5, 0.5);
        }

        public dng_vignette_radial_params(double[] parameters, Point center)
        {
            if (parameters.Length != kNumTerms)
                throw new System.ArgumentOutOfRangeException("Bad number of vignette opcode coefficients.");
            
            // Stores the caller's array itself rather than a copy, so later changes to that array
            // change this model.
            fParams = parameters;
            fCenter = center;
        }

        public dng_vignette_radial_params(Point center,
                                          params double[] parameters)
        {
            // An array passed directly is shared as in the other constructor; separate arguments
            // produce a new array.
            if (parameters.Length != kNumTerms)
                throw new System.ArgumentOutOfRangeException("Bad number of vignette opcode coefficients.");
            
            fParams = parameters;
            fCenter = center;
        }
        
        public bool IsNOP()
        {
            // Checks every stored coefficient with IsZero; the center plays no part.
            for (int i = 0; i < fParams.Length; i++)
            {
                if (!fParams[i].IsZero())
                    return false;
            }
            
            return true;
        }
        
        public bool IsValid()
        {
            // Rechecks the length because fParams is a public field that can be replaced after
            // construction.
            if (fParams.Length != kNumTerms)
                return false;
                
            if (fCenter.X < 0.0 ||
                fCenter.X > 1.0 ||
                fCenter.Y < 0.0 ||
                fCenter.Y > 1.0)
                {
                
                return false;
                
                }
                
            return true;
        }
    }

    public class dng_vignette_radial_function : dng_1d_function
    {
        private dng_vignette_radial_params fParams;
        
        public dng_vignette_radial_function()
        {
            fParams = new dng_vignette_radial_params();
        }
        
        public dng_vignette_radial_function(dng_vignette_radial_params parameters)
        {
            // Keeps the given parameter object by reference, so changes to its coefficients affect
            // later Evaluate calls.
            fParams = parameters;
        }
        
        public override double Evaluate(double x)
        {
            double y = 0.0;
            
            // For example, with k = [a, b, c]: after j=2, y = c*x; after j=1, y = b*x + c*x^2;
            // after j=0, y = a*x + b*x^2 + c*x^3. So the first coefficient multiplies the lowest
            // power.
            for (int j = (int) dng_vignette_radial_params.kNumTerms - 1; j >= 0; j--)
            {
                y = x * (fParams.fParams[j] + y);
            }
            
            // Adding 1 makes all-zero coefficients give exactly 1.0; with k = [0.5, 0, 0] and x =
            // 0.2, the result is 1 + 0.1 = 1.1.
            y = y + 1.0;

            return y;
        }
    }

    /*****************************************************************************/
}
