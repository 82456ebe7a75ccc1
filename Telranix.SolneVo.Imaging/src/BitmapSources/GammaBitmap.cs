/*
 * Applies a gamma curve to a chained bitmap through a lookup table that is cached in a static
 * dictionary, so instances with the same gamma and channel widths reuse one table. The constructor
 * stores the gamma and then builds or fetches the table at once. CopyCore carries the gamma over
 * to a copy after the base class has copied its own state.
 */
#nullable enable
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class GammaBitmap : ChainedBitmap
    {
        double _gamma;
        /// <summary>
        /// Table returned by ToneCurveHelper, held as a plain Array because the helper is called
        /// with table types taken from the formats.
        /// </summary>
        Array? _table;
        static readonly object _cacheLock = new();
        static Dictionary<string, Array> _globalCache = new();

        protected GammaBitmap()
        {
        }

        private void CreateCurve()
        {
            // An instance that already holds a table returns without taking the lock.
            if (_table != null)
            {
                return;
            }

            lock (_cacheLock)
            {
                // Cache key is gamma rounded to three decimals plus the channel byte widths, so 2.2 and
                // 2.2001 share one table for the same bit depth.
                string key = _gamma.ToString("F3") + "|" + base.Format.BytesPerChannel() + "|" + Format.BytesPerChannel();
                // The lookup and the insert happen under the same lock, so two threads asking for
                // one key build a single table, and Add never meets a duplicate key.
                if (!_globalCache.TryGetValue(key, out _table))
                {
                    _table = ToneCurveHelper.GetGammaTable((TableType)base.Format.BytesPerChannel(), (TableType)Format.BytesPerChannel(), _gamma, (1 << 14));
                    _globalCache.Add(key, _table);
                }
            }
        }

        public GammaBitmap(BitmapSource source, double gamma)
            : base(source)
        {
            _gamma = gamma;
            CreateCurve();
        }

        new public GammaBitmap Clone()
        {
            return (GammaBitmap)base.Clone();
        }

        new public GammaBitmap CloneCurrentValue()
        {
            return (GammaBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            GammaBitmap source = (GammaBitmap)sourceBitmap;
            // The base copy runs first, then the gamma is taken from the source so the copy uses
            // the same curve value.
            _gamma = source._gamma;
        }
    }
}
