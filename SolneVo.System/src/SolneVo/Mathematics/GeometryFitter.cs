using System;
using System.Windows;
using SolneVo.Mathematics;
using System.Windows.Media;
using System.Collections.Generic;

namespace SolneVo.Mathematics
{
	public class GeometryFitter
	{
		private readonly List<PathFigureFitter> _figureFitters;
        private readonly FillRule _fillRule;

		/// <summary>
		/// The input is flattened once here, so Fit can run again with other tolerances without
		/// redoing it.
		/// </summary>
		public GeometryFitter(Geometry geometry)
		{
            var resultGeometry = geometry.GetFlattenedPathGeometry();

            _figureFitters = new List<PathFigureFitter>();
            // Keeps the source fill rule so the fitted result fills the same way.
            _fillRule = resultGeometry.FillRule;

            foreach (var figure in resultGeometry.Figures)
            {
                _figureFitters.Add(new PathFigureFitter(figure));
            }
		}

        /// <summary>
        /// Perform the geometry fitting process, converting lines into primitive curves and returning a
        /// PathGeometry containing the results.
        /// </summary>
        /// <remarks>The tolerance is a measure of how accurate the resulting curves will be. A value of 0 is perfectly
        /// accurate. The default value 2.5 should be suitable for most applications.</remarks>
		public PathGeometry Fit(double tolerance = 2.5)
		{
			var result = new PathGeometry();

            result.FillRule = _fillRule;

			foreach (PathFigureFitter fitter in _figureFitters)
			{
                // A figure whose fit throws is left out. The result can therefore hold fewer
                // figures than the input.
                try
                {
                    var newFigure = fitter.Fit(tolerance);
                    result.Figures.Add(newFigure);
                }
                catch (Exception)
                {
                }
			}

            return result;
        }
    }
}
