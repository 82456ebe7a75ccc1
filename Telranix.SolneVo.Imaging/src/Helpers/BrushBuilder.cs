/*
 * Builds soft-edged round brush stamps and spaces dabs along a stroke. Static helpers make hard
 * disc, square and pencil masks, a pencil outline geometry, a radial opacity gradient and
 * Gaussian-falloff stamps, plus GetBrushROI to clip a stamp centred at a point against a canvas.
 * An instance caches a float stamp and an 8-bit dithered copy built from it, and changing
 * BrushSize or Feather disposes both so the next property read rebuilds them. Stroke spacing runs
 * through Begin, which resets two envelopes, then Append for each input point, which returns the
 * dab centres reached so far.
 */
namespace Telranix.SolneVo.Imaging.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using Telranix.SolneVo.Imaging;
    using Telranix.SolneVo.Imaging.BitmapSources;

    /// <summary>
    ///     Helper class to construct the Brush tool and consistently get the Brush Image.
    /// </summary>
    public class BrushBuilder : DisposableObject
    {
        /// <summary>
        /// Create a matrix stencil for a disc brush
        /// </summary>
        /// <param name="size">Size of the matrix</param>
        /// <returns>The matrix with the circle mask</returns>
        public static byte[,] CreateDiscMask(int size)
        {
            byte[,] ret = new byte[size, size];
            // Each cell is tested at its centre because x and y start at 0.5 - r. For size 4 the
            // samples run -1.5, -0.5, 0.5, 1.5 against rr = 4. A corner gives 4.5 and stays 0,
            // while an edge cell such as (-1.5, -0.5) gives 2.5 and becomes 255, so only the four
            // corners are cleared. Rows follow y (i) and columns follow x (j).
            double r = size * 0.5;              //// center
            double x = 0.5 - r;                 //// shift coord to get sq boundaries
            double y = 0.5 - r;
            double rr = r * r;
            for (int i = 0; i < size; ++i)
            {
                x = 0.5 - r;
                double yy = y * y;
                for (int j = 0; j < size; ++j)
                {
                    double s = (x * x) + yy;
                    ret[i, j] = (byte)((s <= rr) ? 255 : 0);
                    ++x;
                }
                ++y;
            }
            return ret;
        }

        /// <summary>
        /// Create a matrix stencil for a square brush
        /// </summary>
        /// <param name="size">Size of the matrix</param>
        /// <returns>The matrix with the square mask</returns>
        public static byte[,] CreateSquareMask(int size)
        {
            // Every cell is 255, so the square mask fills the whole size by size matrix with no
            // falloff.
            byte[,] ret = new byte[size, size];
            for (int i = 0; i < size; ++i)
            {
                for (int j = 0; j < size; ++j)
                {
                    ret[i, j] = 255;
                }
            }
            return ret;
        }

        /// <summary>
        /// Uses the same cell-centre disc test as CreateDiscMask, but writes into a single-channel
        /// 8-bit image, with color inside the disc and 0 outside.
        /// </summary>
        public static unsafe IppImage CreatePencilImage(int size, byte color)
        {
            IppImage ret;
            ret = new IppImage(size, size, IppFormat.Format8uGRAY);

            double r = size * 0.5;              //// center
            double x = 0.5 - r;                 //// shift coord to get sq boundaries
            double y = 0.5 - r;
            double rr = r * r;
            for (int i = 0; i < size; ++i)
            {
                // ret[i] is used as a pointer to the start of row i, so each write goes straight
                // into that row of the image buffer.
                byte* pBuffer = (byte*)ret[i];

                x = 0.5 - r;
                double yy = y * y;
                for (int j = 0; j < size; ++j)
                {
                    double s = (x * x) + yy;
                    pBuffer[j] = (byte)((s <= rr) ? color : 0);
                    ++x;
                }
                ++y;
            }
            return ret;
        }

        /// <summary>
        /// Traces the pixel outline of the same disc as a closed polygon. For each row, ll holds
        /// the first column inside the disc, and the right edge is taken as size - ll[i], mirroring
        /// the left. Points run down the right side and then up the left side, with one vertical
        /// step per row. When a row's edge has the same x as the previous step's end, that end
        /// point is moved instead of adding two points. The horizontal steps come from the joins
        /// between consecutive points.
        /// </summary>
        public static Geometry CreatePencilGeometry(int size)
        {
            List<Point> lp = new List<Point>();
            double r = size * 0.5;              //// center
            double x = 0.5 - r;                 //// shift coord to get sq boundaries
            double y = 0.5 - r;
            double rr = r * r;
            List<int> ll = new List<int>();
            for (int i = 0; i < size; ++i)
            {
                x = 0.5 - r;
                double yy = y * y;
                int v = 0;
                for (int j = 0; j < size; ++j)
                {
                    // v keeps the column where the scan stops. If no cell in the row is inside the
                    // disc, it ends as size - 1.
                    v = j;
                    double s = (x * x) + yy;
                    if (s <= rr)
                    {
                        break;
                    }
                    ++x;
                }
                ll.Add(v);
                ++y;
            }

            // Size 4 gives ll = [1, 0, 0, 1]. The figure starts at (1,0) and visits
            // (3,0),(3,1),(4,1),(4,3),(3,3),(3,4),(1,4),(1,3),(0,3),(0,1),(1,1),(1,0), an octagon
            // around the 4x4 disc.
            Point start = new Point(ll[0], 0);
            for (int i = 0; i < ll.Count; ++i)
            {
                Point p1 = new Point((size - ll[i]), i);
                Point p2 = new Point(p1.X, p1.Y + 1);
                if (lp.Count > 0 && lp[lp.Count - 1] == p1)
                {
                    lp[lp.Count - 1] = p2;
                }
                else
                {
                    lp.Add(p1);
                    lp.Add(p2);
                }
            }

            StreamGeometry geo;
            for (int i = ll.Count - 1; i >= 0; --i)
            {
                Point p1 = new Point(ll[i], i);
                Point p2 = new Point(p1.X, p1.Y + 1);
                // Walking back up the left side, when a row's lower corner equals the last point,
                // the previous vertical run is extended upward instead of adding a new step.
                if (lp[lp.Count - 1] == p2)
                {
                    lp[lp.Count - 1] = p1;
                }
                else
                {
                    lp.Add(p2);
                    lp.Add(p1);
                }
            }

            geo = new StreamGeometry();
            using (StreamGeometryContext ctx = geo.Open())
            {
                // The figure is filled and closed, so the segment back to start is implied.
                // PolyLineTo adds the points as stroked segments without smooth joins.
                ctx.BeginFigure(start, true, true);
                ctx.PolyLineTo(lp, true, false);
            }
            // Freezing makes the geometry read-only and usable from other threads.
            geo.Freeze();
            return geo;
        }

        /// <summary>
        /// These are the defaults for the parameterless constructor: a 50 pixel brush with Feather
        /// 1, which means Hardness 0.
        /// </summary>
        private int _BrushSize = 50;
        private double _Feather = 1.0d;

        public BrushBuilder(int brushSize)
        {
            this._BrushSize = brushSize;
            // Spacing 0.25 places a dab every quarter of BrushSize along the stroke.
            Spacing = 0.25;
        }

        /// <summary>
        /// Releases both cached stamps, exactly as InvalidateBrushImage does.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (_brushImageFloat != null)
            {
                _brushImageFloat.Dispose();
                _brushImageFloat = null;
            }

            if (_brushImageByte != null)
            {
                _brushImageByte.Dispose();
                _brushImageByte = null;
            }
        }

        public BrushBuilder()
        {
            Spacing = 0.25;
        }

        /// <summary>
        ///     Spacing between blurs in terms of brush size (1.0 means spacing between strokes equal to brush diameter)
        /// </summary>
        public double Spacing { get; set; }

        /// <summary>
        ///     Brush Size in pixels.
        /// </summary>
        public int BrushSize
        {
            get
            {
                return _BrushSize;
            }
            set
            {
                // Only a real change disposes the cached stamps; assigning the same size keeps
                // them.
                if (_BrushSize != value)
                {
                    _BrushSize = value;
                    InvalidateBrushImage();
                }
            }
        }

        /// <summary>
        ///     Feather value in [0; 1] range.
        /// </summary>
        public double Feather
        {
            get
            {
                return (_Feather);
            }
            set
            {
                if (_Feather != value)
                {
                    _Feather = value;
                    InvalidateBrushImage();
                }
            }
        }

        /// <summary>
        /// Hardness is stored as Feather, so setting either one changes the other and rebuilds the
        /// stamps. Neither value is clamped.
        /// </summary>
        public double Hardness
        {
            get
            {
                return (1.0d - Feather);
            }
            set
            {
                Feather = 1.0d - value;
            }
        }

        /// <summary>
        /// The instance stamp uses Hardness scaled by 0.97. With Hardness 1 this gives _Hardness
        /// 0.97 and _ActualFeather 0.03. In EnsureBrushImageFloat that makes r ≈ 1.0195·br and
        /// stCenter ≈ 0.989·br, so the falloff band stays wider than zero.
        /// </summary>
        private double _Hardness
        {
            get
            {
                return Hardness * 0.97;
            }
        }
        private double _ActualFeather
        {
            get
            {
                return 1.0d - (_Hardness);
            }
        }

        /// <summary>
        /// Per-stroke state: one envelope per axis keyed by travelled distance, the last input
        /// point, the number of dabs emitted so far, and the distance walked since the last dab.
        /// </summary>
        private Envelope _envelopeManager_X = null;
        private Envelope _envelopeManager_Y = null;
        private Point _lastBrushPoint = new Point();
        private int _pointsAppendedCount = 0;
        private double _distanceToBrushPoint = 0.0;
        private EnvelopeShape _interpolationTypeForSmoothing = EnvelopeShape.Smooth;

        /// <summary>
        /// Initializes the start of the brush stroke.
        /// </summary>
        /// <param name="startPoint">The start point.</param>
        public void Begin(Point startPoint)
        {
            // Begin must run before Append because the envelopes are null until here. The first
            // key of each envelope sits at time 0 at the start point, and the counters restart for
            // the new stroke.
            _envelopeManager_X = new Envelope();
            _envelopeManager_Y = new Envelope();

            _envelopeManager_X.AddKeyFrame(new EnvelopeKey(startPoint.X, 0.0, _interpolationTypeForSmoothing));
            _envelopeManager_Y.AddKeyFrame(new EnvelopeKey(startPoint.Y, 0.0, _interpolationTypeForSmoothing));
            _lastBrushPoint = startPoint;
            _pointsAppendedCount = 0;
            _distanceToBrushPoint = 0.0;
        }

        /// <summary>
        /// Append a new point and get the list of points to paint.
        /// </summary>
        /// <param name="point">The point to be appended.</param>
        /// <returns>The list of points for brush stroke.</returns>
        public List<Point> Append(Point point)
        {
            List<Point> lp = new List<Point>();

            // Dabs are spaced BrushSize * Spacing along the path; with 50 and 0.25 that is 12.5
            // pixels. This value must be positive or the loop below never ends.
            double realBrushSpacing = BrushSize * Spacing;
            double ds = point.Distance(_lastBrushPoint);
            // Each new key's time is EndTime plus the segment length, so the envelopes are
            // parameterised by distance along the input polyline.
            _envelopeManager_X.AddKeyFrame(new EnvelopeKey(point.X, _envelopeManager_X.EndTime + ds, _interpolationTypeForSmoothing));
            _envelopeManager_Y.AddKeyFrame(new EnvelopeKey(point.Y, _envelopeManager_Y.EndTime + ds, _interpolationTypeForSmoothing));
            _distanceToBrushPoint += ds;
            // Leftover distance carries across calls. With spacing 12.5, a first move of 30 emits
            // dabs at 12.5 and 25 and leaves 5. A following move of 10 raises that to 15 and emits
            // one dab at 37.5, leaving 2.5. Each dab is sampled from the envelopes at count ×
            // spacing, not at the raw input point.
            while (_distanceToBrushPoint >= realBrushSpacing)
            {
                ++_pointsAppendedCount;
                _distanceToBrushPoint -= realBrushSpacing;
                lp.Add(new Point(_envelopeManager_X.Evaluate(_pointsAppendedCount * realBrushSpacing), _envelopeManager_Y.Evaluate(_pointsAppendedCount * realBrushSpacing)));
            }
            _lastBrushPoint = point;
            return lp;
        }

        private IppImage _brushImageFloat;

        /// <summary>
        /// Reading this builds the float stamp if it was invalidated. The instance keeps ownership
        /// and disposes the stamp on the next size or feather change, so callers must not dispose
        /// it or hold it across such changes.
        /// </summary>
        public IppImage BrushImageFloat
        {
            get
            {
                EnsureBrushImageFloat();
                return (_brushImageFloat);
            }
        }

        private IppMemoryBitmap _brushImageByte;

        /// <summary>
        /// Same lazy pattern for the 8-bit stamp, which is derived from the float one.
        /// </summary>
        public IppMemoryBitmap BrushImageByte
        {
            get
            {
                EnsureBrushImageByte();
                return (_brushImageByte);
            }
        }

        /// <summary>
        /// Disposes and clears both cached stamps, so the Ensure methods rebuild them at the new
        /// size and feather.
        /// </summary>
        private void InvalidateBrushImage()
        {
            if (_brushImageFloat != null)
            {
                _brushImageFloat.Dispose();
                _brushImageFloat = null;
            }

            if (_brushImageByte != null)
            {
                _brushImageByte.Dispose();
                _brushImageByte = null;
            }
        }

        public int ActualBrushSize
        {
            get
            {
                return GetActualBrushSize(BrushSize, _ActualFeather);
            }
        }

        /// <summary>
        /// Side length in pixels: brushSize plus 65% of brushSize times feather, rounded up. For 50
        /// with feather 1 this is 50 + 32.5 = 82.5, giving 83. With the instance's smallest feather
        /// of 0.03 it gives ceil(50.975) = 51.
        /// </summary>
        public static int GetActualBrushSize(int brushSize, double feather)
        {
            int requiredSize = (int)Math.Ceiling((brushSize + brushSize * 0.65 * feather));
            return (requiredSize);
        }

        /// <param name="brushSize">Diameter of the brush or Max side of the square shaped brush</param>
        /// <param name="h">Hardness 0.01-1.00</param>
        /// <param name="stops">Number of stops in the gradient</param>
        public static RadialGradientBrush GetOpacityMask(int brushSize, double h, Point center, int stops = 20)
        {
            // Builds the stamp falloff as a WPF radial gradient. requiredSize is the outer radius
            // and stCenter the solid core radius. Between them, alpha follows exp(-0.5·(d/σ)²)
            // with σ = normalizationSize / 3.5, so near the outer edge it is about exp(-6.125) ≈
            // 0.002 before being cut to 0. h is used directly, without the 0.97 scaling.
            double brushRadius = brushSize * 0.5;
            double requiredSize = brushRadius + brushRadius * 0.65 * (1.0d - h);
            double stCenter = brushRadius * (-0.65 * h * h + 1.65 * h);
            double normalizationSize = requiredSize - stCenter;
            double gc = normalizationSize / 3.5;
            gc = -0.5 / (gc * gc);
            RadialGradientBrush ret = new RadialGradientBrush();
            ret.Center = center;
            ret.GradientOrigin = center;
            // Absolute mapping means the center and the radius requiredSize are in the target's
            // own units rather than fractions of its bounds.
            ret.RadiusX = ret.RadiusY = requiredSize;
            ret.MappingMode = BrushMappingMode.Absolute;
            for (int i = 0; i < stops; ++i)
            {
                // Stop i sits at offset i/(stops-1), which is radius p·requiredSize. It is opaque
                // inside the core, transparent at or beyond the band's end, and Gaussian in
                // between.
                double p = (double)i / (stops - 1);
                double dx = p * requiredSize - stCenter;
                if (dx <= 0.0f)
                {
                    dx = 1.0f;
                }
                else if (dx >= normalizationSize)
                {
                    dx = 0.0f;
                }
                else
                {
                    dx = Math.Exp(dx * dx * gc);
                }
                // Only alpha varies and the colour stays white, so the brush works as an opacity
                // mask. Adding 0.5 rounds to the nearest byte.
                Color col = Color.FromArgb((byte)(dx * 255.0 + 0.5d), 255, 255, 255);
                ret.GradientStops.Add(new GradientStop(col, p));
            }
            return ret;
        }

        public unsafe void EnsureBrushImageFloat()
        {
            if (_brushImageFloat == null)
            {
                // The stamp is ActualBrushSize square and centred at (r, r), where 2r is the
                // unrounded side, so the disc sits in the middle of the image.
                _brushImageFloat = new IppImage(ActualBrushSize, ActualBrushSize, IppFormat.Format32fC1);
                double _h = _Hardness;
                double br = (double)BrushSize * 0.5;
                double r = (br + br * 0.65 * _ActualFeather);
                Point center = new Point(r, r);
                // The core radius is stCenter = br·(1.65h - 0.65h²), which is 0 at h = 0 and br at
                // h = 1. Pixels inside the core get 1, pixels more than normalizationSize beyond
                // it get 0, and the band between them falls off as a Gaussian with sigma
                // normalizationSize / 3.5.
                double stCenter = br * (-0.65 * _h * _h + 1.65 * _h);
                double normalizationSize = (r - stCenter);
                double gc = normalizationSize / 3.5;
                gc = -0.5 / (gc * gc);

                for (int i = 0; i < _brushImageFloat.Height; ++i)
                {
                    // Each row is written through its own buffer pointer, so the row padding is
                    // not touched. The distance for pixel (j, i) is measured from the pixel's
                    // corner, not its centre.
                    float* pBuf = (float*)_brushImageFloat.GetBuffer(0, i);
                    for (int j = 0; j < _brushImageFloat.Width; ++j)
                    {
                        double dx = (new Point(j, i)).Distance(center) - stCenter;
                        if (dx <= 0.0f)
                        {
                            dx = 1.0f;
                        }
                        else if (dx > normalizationSize)
                        {
                            dx = 0.0f;
                        }
                        else
                        {
                            dx = Math.Exp(dx * dx * gc);
                        }

                        *pBuf++ = (float)dx;
                    }
                }
            }
        }

        public void EnsureBrushImageByte()
        {
            // The float stamp is built first because ReduceBits reads from it.
            EnsureBrushImageFloat();
            if (_brushImageByte == null)
            {
                _brushImageByte = new IppMemoryBitmap(ActualBrushSize, ActualBrushSize, System.Windows.Media.PixelFormats.Gray8);
                // Converts the float stamp to 8 bits with Floyd–Steinberg dithering, which spreads
                // rounding error to neighbouring pixels so the soft edge does not band.
                IPP.ReduceBits_32f8u_C1R(_brushImageFloat, _brushImageFloat.Stride, _brushImageByte.Buffer, _brushImageByte.Stride, _brushImageByte.Bounds(), 0, IppiDitherType.ippDitherFS, 256);
            }
        }

        public static unsafe IppImage GetBrushImageFloat(int brushSize, double hardness)
        {
            // _h holds the feather, 1 - hardness, and sets the image size and outer radius, while
            // hardness sets the core radius. There is no 0.97 scaling here, so hardness 1 gives
            // normalizationSize 0 and a hard disc of 1s and 0s.
            double _h = 1.0d - hardness;
            int actualBrushSize = GetActualBrushSize(brushSize, _h);
            IppImage ret = new IppImage(actualBrushSize, actualBrushSize, IppFormat.Format32fC1);
            {
                double br = (double)brushSize * 0.5;
                double r = (br + br * 0.65 * _h);
                Point center = new Point(r, r);
                double stCenter = br * (-0.65 * hardness * hardness + 1.65 * hardness);
                double normalizationSize = (r - stCenter);
                double gc = normalizationSize / 3.5;
                gc = -0.5 / (gc * gc);

                for (int i = 0; i < ret.Height; ++i)
                {
                    float* pBuf = (float*)ret.GetBuffer(0, i);
                    for (int j = 0; j < ret.Width; ++j)
                    {
                        double dx = (new Point(j, i)).Distance(center) - stCenter;
                        if (dx <= 0.0f)
                        {
                            dx = 1.0f;
                        }
                        else if (dx > normalizationSize)
                        {
                            dx = 0.0f;
                        }
                        else
                        {
                            dx = Math.Exp(dx * dx * gc);
                        }

                        *pBuf++ = (float)dx;
                    }
                }
            }
            return (ret);
        }

        public static IppMemoryBitmap GetBrushImageByte(int brushSize, double hardness)
        {
            // The float image is disposed when the using block ends. Only the converted byte
            // bitmap is returned, and the caller owns it.
            using (IppImage ii = BrushBuilder.GetBrushImageFloat(brushSize, hardness))
            {
                IppMemoryBitmap ret = new IppMemoryBitmap(ii.Width, ii.Height, System.Windows.Media.PixelFormats.Gray8);
                IPP.ReduceBits_32f8u_C1R(ii, ii.Stride, ret.Buffer, ret.Stride, ret.Bounds(), 0, IppiDitherType.ippDitherFS, 256);
                return (ret);
            }
        }


        /// <summary>
        ///     Static function to get the dst roi for a given brush point with proper boundaries and trimming the mask size
        ///     Programmer need to call ActualBrushSize and find the brushImage for this brushSize (if different in the new brush image)
        /// </summary>
        /// <param name="actualBrushSize">Size of the brush image corresopnding to this brush size</param>
        /// <param name="dstBounds">Bounds of the canvas to paint on. It should contain the brush image.</param>
        /// <param name="brushPoint">The point in dstBounds to center the brush at.</param>
        /// <param name="dstRoiOffset">Output - The offset of the roi in the dstBounds.</param>
        /// <param name="brushRoiOffset">Output - The offset of the roi in the brush image.</param>
        /// <param name="roiSize">Output - The size of the roi to paint.</param>
        /// <returns>The status of painting after this getting roi - If it has returned true, use offset and size to paint a ROI in you buffer.</returns>
        public static bool GetBrushROI(int actualBrushSize, Int32Rect dstBounds, Int32Point brushPoint, out Int32Point dstRoiOffset, out Int32Point brushRoiOffset, out Int32Size roiSize)
        {
            int brushWidth = actualBrushSize;
            int brushHeight = actualBrushSize;

            // The stamp's top-left is placed at brushPoint minus half its side, then clipped to
            // dstBounds, and the offsets are relative to the dstBounds origin. Example: size 83,
            // bounds (0,0,100,100), point (10,50). Then r = 41 and left = -31, so the width
            // becomes 52 with brush offset x 31, and top = 9. Bottom is 9 + 83 - 100 = -8, so no
            // trim is needed. Result: dst (0,9), brush (31,0), size 52x83.
            int r = (actualBrushSize >> 1);

            int leftCorrection = (brushPoint.X - r) - dstBounds.X;
            int topCorrection = (brushPoint.Y - r) - dstBounds.Y;

            int bro_x = 0;
            int bro_y = 0;

            if (leftCorrection < 0)
            {
                brushWidth += leftCorrection;
                bro_x -= leftCorrection;
                leftCorrection = 0;
            }

            if (topCorrection < 0)
            {
                brushHeight += topCorrection;
                bro_y -= topCorrection;
                topCorrection = 0;
            }

            // Fails only when a side has gone negative. A side clipped to exactly 0 still passes
            // and yields an empty roi.
            if (brushWidth < 0 || brushHeight < 0)
            {
                dstRoiOffset = default(Int32Point);
                brushRoiOffset = default(Int32Point);
                roiSize = default(Int32Size);
                return (false);
            }

            {
                // The right and bottom trims measure the already shifted roi against the canvas
                // width and height, so the roi ends at the canvas edge.
                int rightCorrection = leftCorrection + brushWidth - dstBounds.Width;
                if (rightCorrection > 0)
                {
                    brushWidth -= rightCorrection;
                }

                int bottomCorrection = topCorrection + brushHeight - dstBounds.Height;
                if (bottomCorrection > 0)
                {
                    brushHeight -= bottomCorrection;
                }
            }

            if (brushWidth < 0 || brushHeight < 0)
            {
                dstRoiOffset = default(Int32Point);
                brushRoiOffset = default(Int32Point);
                roiSize = default(Int32Size);
                return (false);
            }
            else
            {
                dstRoiOffset = new Int32Point(leftCorrection, topCorrection);
                brushRoiOffset = new Int32Point(bro_x, bro_y);
                roiSize = new Int32Size(brushWidth, brushHeight);
                return (true);
            }
        }
    }
}
