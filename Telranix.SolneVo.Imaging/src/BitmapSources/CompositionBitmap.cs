/*
 * Holds the settings for compositing a foreground through an alpha bitmap over a background, with
 * cancellation supplied by its chained base. Each constructor fixes the background mode. The first
 * takes a solid color, which becomes Transparent mode when that color equals Colors.Transparent.
 * The second sets a blur defined by radius and noise, and the third takes a second image. The mode
 * alone decides the reported pixel format. The remaining options are plain settable fields with
 * defaults set at their declarations: decontamination, sky offsets, per-channel foreground scales,
 * and the OpenMP and float flags.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CompositionBitmap : CancellableChainedBitmap
    {
        #region Fields

        private BitmapSource _alpha;
        private Color _background;
        private double _blurRadius;
        private double _noise;
        private BitmapSource _background2;
        private BackgroundMode _backgroundMode;
        /// <summary>
        /// Decontamination is on unless turned off, and the three foreground scale factors start at
        /// 1.0.
        /// </summary>
        private bool _withDecontamination = true;
        /// <summary>
        /// Sky offsets are whole pixels and start at 0.
        /// </summary>
        private int _offsetX;
        private int _offsetY;
        private double _fgdScaleR = 1.0;
        private double _fgdScaleG = 1.0;
        private double _fgdScaleB = 1.0;
        private bool _useOpenMP;
        private bool _useFloat;

        #endregion

        #region Constructors

        public CompositionBitmap(BitmapSource foreground, BitmapSource alpha, Color background, CancellationToken token)
            : base(foreground, token)
        {
            _alpha = alpha;
            _background = background;
            // Only a color equal to Colors.Transparent (alpha 0 with white RGB) selects
            // Transparent. Another zero-alpha color, such as #00000000, compares unequal and
            // selects Solid.
            _backgroundMode = background == Colors.Transparent ? BackgroundMode.Transparent : BackgroundMode.Solid;
        }

        /// <summary>
        /// Blur mode leaves the color field at its default and _background2 null.
        /// </summary>
        public CompositionBitmap(BitmapSource foreground, BitmapSource alpha, double blurRadius, double noise, CancellationToken token)
            : base(foreground, token)
        {
            _alpha = alpha;
            _blurRadius = blurRadius;
            _noise = noise;
            _backgroundMode = BackgroundMode.Blur;
        }

        /// <summary>
        /// Image mode keeps the background bitmap in _background2, and the color field stays at its
        /// default.
        /// </summary>
        public CompositionBitmap(BitmapSource foreground, BitmapSource alpha, BitmapSource background, CancellationToken token)
            : base(foreground, token)
        {
            _alpha = alpha;
            _background2 = background;
            _backgroundMode = BackgroundMode.Image;
        }

        #endregion

        #region IsDecontaminated

        public bool Decontaminate
        {
            get { return _withDecontamination; }
            set { _withDecontamination = value; }
        }

        #endregion

        #region Offset

        public int SkyOffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }

        public int SkyOffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }

        #endregion

        #region ForegroundScale

        public double FgdScaleR
        {
            get { return _fgdScaleR; }
            set { _fgdScaleR = value; }
        }

        public double FgdScaleG
        {
            get { return _fgdScaleG; }
            set { _fgdScaleG = value; }
        }

        public double FgdScaleB
        {
            get { return _fgdScaleB; }
            set { _fgdScaleB = value; }
        }

        #endregion

        #region P:Format

        public override PixelFormat Format
        {
            // Transparent mode needs an alpha channel, so it reports four-byte Bgra32. Solid, Blur
            // and Image report three-byte Rgb24, whatever the foreground's own format is.
            get { return _backgroundMode == BackgroundMode.Transparent ? PixelFormats.Bgra32 : PixelFormats.Rgb24; }
        }

        #endregion

        #region UseOpenMP
        public bool UseOpenMP
        {
            get { return _useOpenMP; }
            set { _useOpenMP = value; }
        }
        #endregion

        #region UseFloat
        public bool UseFloat
        {
            get { return _useFloat; }
            set { _useFloat = value; }
        }
        #endregion

        #region Events
        public event FastMultiLevelForegroundEstimationProgressEventHandler Progress;
        #endregion
    }
}
