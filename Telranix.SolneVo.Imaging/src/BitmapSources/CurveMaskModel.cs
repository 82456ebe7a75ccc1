/*
 * Pairs a parametric mask input with a table as an adjustments layer model; both are set once at
 * construction and exposed read-only.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CurveMaskModel : AdjustmentsLayerModel
    {
        dng_1d_table _table;
        ParametricMaskInput _input;

        /// <summary>
        /// Stores both references as given without null checks, and no setter replaces them later.
        /// </summary>
        public CurveMaskModel(ParametricMaskInput input, dng_1d_table table)
        {
            _input = input;
            _table = table;
        }

        public ParametricMaskInput Input
        {
            get { return _input; }
        }

        public dng_1d_table Table
        {
            get { return _table; }
        }
    }
}
