/*
 * Estimates separate foreground and background colour images from an image and its alpha matte,
 * working coarse to fine over a pyramid. The constructor builds the pyramid once. Each estimation
 * method then starts from a 1x1 estimate, enlarges it by nearest neighbour to the next finer
 * level, and refines it there with the native per-level IPP routine. EstimateTiled and
 * EstimateTiled_8u_C3R split large levels into tiles separated by one-pixel seams to limit buffer
 * sizes, and report progress. Estimate refines every level as a whole in 32-bit float with no
 * cancellation. The two tiled methods follow the same steps and differ only in pixel format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Holds the two pyramids, which stay fixed after construction, so the estimation methods can
    /// be called repeatedly and each call builds its own working buffers.
    /// </summary>
    public class FastMultiLevelForegroundEstimator
    {
        /// <summary>
        /// Image pyramid: index 0 is the bitmap given to the constructor, and each later entry
        /// halves both sides, rounding up, down to a final 1x1 entry.
        /// </summary>
        private readonly List<IppMemoryBitmap> _levels;
        /// <summary>
        /// Alpha pyramid kept parallel to _levels: entry i has the same pixel size as _levels[i]
        /// for every level after 0.
        /// </summary>
        private readonly List<IppMemoryBitmap> _levelAlphas;
        /// <summary>
        /// Raised only from the tiled path of EstimateTiled and EstimateTiled_8u_C3R, once per
        /// finished tile, with a fraction built from the tile counter; seam passes and non-tiled
        /// levels raise nothing.
        /// </summary>
        public event TypedEventHandler<FastMultiLevelForegroundEstimator, ProgressEventArgs> Progress;

        /// <summary>
        /// Stores the passed bitmaps themselves as level 0 rather than copies, then builds every
        /// coarser level at once. No check here that the alpha matches the image size; level 0
        /// alpha is used as given.
        /// </summary>
        public FastMultiLevelForegroundEstimator(IppMemoryBitmap image, IppMemoryBitmap alpha)
        {
            this._levels = new List<IppMemoryBitmap>();
            this._levelAlphas = new List<IppMemoryBitmap>();
            this._levels.Add(image);
            this._levelAlphas.Add(alpha);

            // Must run after level 0 is added, because BuildPyramid reads index 0 of both lists as
            // its starting point.
            this.BuildPyramid();
        }

        /// <summary>
        /// Repeatedly downsizes the last image and alpha and appends the results, so each level is
        /// derived from the one before it, not from the original.
        /// </summary>
        private void BuildPyramid()
        {
            IppMemoryBitmap bitmap = this._levels[0];
            IppMemoryBitmap alphaBitmap = this._levelAlphas[0];
            // Runs until both sides are 1; for a 5x3 image the levels are 5x3, 3x2, 2x1, 1x1, so
            // LevelCount is 4. A side already at 1 stays at 1 while the other keeps halving.
            while (bitmap.PixelWidth > 1 || bitmap.PixelHeight > 1)
            {
                // Ceiling halving keeps every side at least 1 and ensures the loop ends; for
                // example 5 becomes 3, and 1 stays 1.
                var newWidth = (bitmap.PixelWidth + 1) / 2;
                var newHeight = (bitmap.PixelHeight + 1) / 2;
                //C'est du super sampling: le ippiInterpolationType.ippSuper supposedly
                bitmap = new IppMemoryBitmap(new ResizedBitmap(bitmap, newWidth, newHeight, IppiInterpolationType.ippSuper));
                // The alpha is resized to the image's new dimensions, not its own, which keeps
                // both pyramids the same size level for level.
                alphaBitmap = new IppMemoryBitmap(new ResizedBitmap(alphaBitmap, newWidth, newHeight, IppiInterpolationType.ippSuper));
                this._levels.Add(bitmap);
                this._levelAlphas.Add(alphaBitmap);
            }
        }

        /// <summary>
        /// Fixed once the constructor returns; the estimation methods loop from LevelCount - 1, the
        /// 1x1 level, down to 0.
        /// </summary>
        public int LevelCount => this._levels.Count;

        /// <summary>
        /// Splits a rectangle into four quadrants, two halves, or itself, depending on which
        /// half-sizes still reach the minimums. Odd sizes put the extra pixel in the right or
        /// bottom part: width 101 gives 50 and 51.
        /// </summary>
        public Int32Rect[] Subdivise(Int32Rect r, int minW = 32, int minH = 32)
        {
            var halfWidth = r.Width / 2;
            var halfHeight = r.Height / 2;

            // Both halves checked: 100x40 with minimums 32 has halfWidth 50 and halfHeight 20, so
            // the rectangle is split into two 50x40 side-by-side parts.
            if (halfWidth >= minW)
            {
                if (halfHeight >= minH)
                    return new[] {
                        new Int32Rect(r.X, r.Y, halfWidth, halfHeight),
                        new Int32Rect(r.X + halfWidth, r.Y, r.Width - halfWidth, halfHeight),
                        new Int32Rect(r.X, r.Y + halfHeight, halfWidth, r.Height - halfHeight),
                        new Int32Rect(r.X + halfWidth, r.Y + halfHeight, r.Width - halfWidth, r.Height - halfHeight)

                    };
                else
                    return new[] {
                        new Int32Rect(r.X, r.Y, halfWidth, r.Height),
                        new Int32Rect(r.X + halfWidth, r.Y, r.Width - halfWidth, r.Height)
                    };
            }
            else
            {
                // Only the height is large enough here, so the rectangle is split into top and
                // bottom parts of full width; if neither half qualifies, the original rectangle
                // comes back alone.
                if (halfHeight >= minH)
                    return new[] {
                        new Int32Rect(r.X, r.Y, r.Width, halfHeight),
                        new Int32Rect(r.X, r.Y + halfHeight, r.Width, r.Height - halfHeight),
                    };
                else
                    return new[] { r };
            }
        }

        /// <summary>
        /// Lays a grid of tiles over a size, with a strip of border pixels between neighbouring
        /// tiles. Columns are full-height vertical strips and rows are full-width horizontal
        /// strips, so every pixel lies in a tile or a strip. Tiles are stored row by row, index c +
        /// r * nCols. desiredTileWidth and desiredTileHeight must be positive or the divisions
        /// fail.
        /// </summary>
        public void Subdivise(Int32Size size
           , int desiredTileWidth, int desiredTileHeight
           , out Int32Rect[] tiles
           , out Int32Rect[] columns
           , out Int32Rect[] rows
           , int border = 1
           )
        {
            // The remainder is the width of a partial last column; ceiling division counts that
            // partial column, so width 1300 with tiles of 512 gives 3 columns and a remainder of
            // 276.
            var RemWidth = size.Width % desiredTileWidth;
            var nCols = (size.Width + desiredTileWidth - 1) / desiredTileWidth;
            var RemHeight = size.Height % desiredTileHeight;
            var nRows = (size.Height + desiredTileHeight - 1) / desiredTileHeight;
            // A thin last column narrower than half a tile is merged away. Width 1100 at 512 has
            // remainder 76 and 3 columns, which becomes 2 columns of (1100 + 1) / 2 = 550 and
            // remainder 0.
            if (nCols > 1 && RemWidth > 0 && RemWidth < desiredTileWidth / 2)
            {
                //On pourrait même réduire plus..
                nCols--;
                // Ceiling division spreads the width over the reduced column count, so the new
                // tile width can exceed the requested one.
                desiredTileWidth = (size.Width + nCols - 1) / nCols;
                RemWidth = size.Width % desiredTileWidth;
            }
            // Same merge for rows: height 600 at 512 has remainder 88 and 2 rows, which becomes a
            // single row of height 600.
            if (nRows > 1 && RemHeight > 0 && RemHeight < desiredTileHeight / 2)
            {
                nRows--;
                desiredTileHeight = (size.Height + nRows - 1) / nRows;
                RemHeight = size.Height % desiredTileHeight;
            }

            // A zero remainder means the last column is a full tile, so its width becomes the tile
            // width; when the image is narrower than one tile, the remainder already equals the
            // full width.
            if (RemWidth == 0)
                RemWidth = desiredTileWidth;
            if (RemHeight == 0)
                RemHeight = desiredTileHeight;

            tiles = new Int32Rect[nCols * nRows];
            // One separating strip between each pair of neighbouring columns, so a single column
            // or row gives an empty strip array.
            columns = new Int32Rect[nCols - 1];
            rows = new Int32Rect[nRows - 1];

            // With more than one column each tile gives up border pixels to the strip on its
            // right; with one column there is no strip and the tile keeps its full width.
            var Tw = nCols > 1 ? desiredTileWidth - border : desiredTileWidth;
            var Th = nRows > 1 ? desiredTileHeight - border : desiredTileHeight;

            // Fills every tile that is neither in the last row nor the last column; tile c starts
            // at c times the tile width, so the strip after it sits in the last border pixels of
            // that span.
            for (int r = 0; r < nRows - 1; r++)
                for (int c = 0; c < nCols - 1; c++)
                    tiles[c + r * nCols] = new Int32Rect(c * desiredTileWidth, r * desiredTileHeight, Tw, Th);

            // Running offsets: after each non-last column, Xpos ends on the next tile's start, (c
            // + 1) times the tile width, which also places the last tile.
            var Xpos = 0;
            var Ypos = 0;
            {   //Last Row
                var r = nRows - 1;
                for (int c = 0; c < nCols - 1; c++)
                {
                    // Last-row tiles take the row remainder as their height, and this loop also
                    // records each column strip, once per column boundary.
                    tiles[c + r * nCols] = new Int32Rect(c * desiredTileWidth, r * desiredTileHeight, Tw, RemHeight);
                    Xpos += Tw;
                    // The strip starts right after tile c's reduced width; for 1100 wide at tile
                    // width 550 and border 1, the only column strip is x = 549, and the tiles span
                    // 0..548 and 550..1099.
                    columns[c] = new Int32Rect(Xpos, 0, border, size.Height);//Colonne après la tuile c
                    Xpos += border;
                }
            }
            {   //Last column
                var c = nCols - 1;
                for (int r = 0; r < nRows - 1; r++)
                {
                    // Last-column tiles take the column remainder as width; each row strip starts
                    // where this tile's reduced height ends.
                    tiles[c + r * nCols] = new Int32Rect(c * desiredTileWidth, r * desiredTileHeight, RemWidth, Th);
                    Ypos += Th;
                    rows[r] = new Int32Rect(0, Ypos, size.Width, border);//Ligne après la tuile r
                    Ypos += border;
                }
            }

            // The bottom-right tile gets both remainders at the offsets accumulated by the two
            // loops, so for width 1300 at 512 it starts at x = 1024 with width 276.
            tiles[tiles.Length - 1] = new Int32Rect(Xpos, Ypos, RemWidth, RemHeight);//Dernière Tuile majeure
        }

        /// <summary>
        /// Estimates foreground and background in 32-bit float, four channels, from the coarsest
        /// level to level 0. Returns true when the token was cancelled; fgd and bgd are assigned
        /// either way, with whatever estimate the last finished level left. Levels wider or taller
        /// than one tile, running n_big_iterations passes, are processed in tiles; all others run
        /// whole.
        /// </summary>
        public bool EstimateTiled(out IppImage fgd, out IppImage bgd, int tileWidth = 512, int tileHeight = 512, CancellationToken token = default, float omega = 0.1f, float regularization = 0.005f, int n_small_iterations = 10, int n_big_iterations = 2, int small_size = 32)
        {
            var Cancelled = false;

            // A 1x1 seed that the first pass enlarges to the coarsest level's size; its contents
            // depend on the IppImage constructor.
            IppImage fg_lower = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            IppImage bg_lower = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);

            // Precomputes the tile layout and iteration count of every level, indexed by level, so
            // the progress total is known before any work starts.
            var levelInfo = new (Int32Rect[] tiles, Int32Rect[] columns, Int32Rect[] rows, int iters)[LevelCount];
            for (int i = LevelCount - 1; i >= 0; i--)
            {
                IppMemoryBitmap rgba = this._levels[i];
                var imageSize = rgba.Size();
                // A level counts as small only when both sides are at most small_size; a 40x20
                // level with small_size 32 uses n_big_iterations.
                var nIters = imageSize.Width <= small_size && imageSize.Height <= small_size ? n_small_iterations : n_big_iterations;
                Subdivise(imageSize, tileWidth, tileHeight, out var tiles, out var columns, out var rows, 1);

                levelInfo[i] = (tiles, columns, rows, nIters);
            }

            // The progress denominator sums tiles times iterations over every level whose count
            // equals n_big_iterations, whether or not that level ends up tiled.
            var totalTilesEvents = levelInfo.Where(l => l.iters == n_big_iterations).Sum(l => l.tiles.Length * l.iters);
            int tileCounter = 0;

            // Coarse to fine: the result of each level becomes the starting estimate of the next
            // finer one.
            for (int level = LevelCount - 1; level >= 0; level--)
            {
                // Stopping here leaves fg_lower at the previous, coarser level's size, so a
                // cancelled call can return images smaller than the input.
                if (Cancelled || token.IsCancellationRequested)
                    break;

                IppMemoryBitmap rgba = this._levels[level];
                IppMemoryBitmap alpha = this._levelAlphas[level];

                var imageSize = rgba.Size();
                // Nearest-neighbour enlargement of the previous estimate to this level's size; for
                // the coarsest level this turns the 1x1 seed into a 1x1 image again.
                IppImage fg_upper = IppImage.ResizeNearest(fg_lower, imageSize);
                IppImage bg_upper = IppImage.ResizeNearest(bg_lower, imageSize);

                // The smaller estimate is no longer needed once enlarged; fg_upper now owns the
                // working data for this level.
                fg_lower.Dispose();
                bg_lower.Dispose();

                var nIters = imageSize.Width <= small_size && imageSize.Height <= small_size ? n_small_iterations : n_big_iterations;
                var tiled = false;
                // Tiling requires both the big iteration count and a level larger than one tile in
                // some direction; a 300x200 level at tile size 512 runs the non-tiled code below.
                if (nIters == n_big_iterations)
                {
                    //Si Taille < Taille Minimum = 512x512, on ne fait pas le tile 2x2, on considère que l'image suffit à remplir la RAM
                    if (imageSize.Width > tileWidth || imageSize.Height > tileHeight)
                    {
                        #region Code Tilé

                        var (tiles, columns, rows, iters) = levelInfo[level];

                        // One snapshot buffer per column strip and per row strip, allocated once
                        // per level and refilled each iteration.
                        var fg_spaces = new IppImage[columns.Length];
                        var bg_spaces = new IppImage[columns.Length];

                        var fg_spaces_S = new IppImage[rows.Length];
                        var bg_spaces_S = new IppImage[rows.Length];

                        for (int i = 0; i < columns.Length; i++)
                        {
                            var col = columns[i];
                            var colBorder = new Int32Thickness();
                            // SafeInflate, given the level size, yields the border thickness that
                            // sizes this strip buffer's border.
                            col.SafeInflate((Int32Thickness)1, imageSize, out colBorder);
                            fg_spaces[i] = new IppImage(col.Width, col.Height, IppFormat.ippFormat_32f_C4
                                , colBorder
                                , true, "1");
                            bg_spaces[i] = new IppImage(col.Width, col.Height, IppFormat.ippFormat_32f_C4
                                , colBorder
                                , true, "1");
                        }
                        for (int i = 0; i < rows.Length; i++)
                        {
                            var row = rows[i];
                            Int32Thickness rowBorder = new Int32Thickness();
                            row.SafeInflate((Int32Thickness)1, imageSize, out rowBorder);
                            fg_spaces_S[i] = new IppImage(row.Width, row.Height, IppFormat.ippFormat_32f_C4
                                , rowBorder
                                , true, "1");
                            bg_spaces_S[i] = new IppImage(row.Width, row.Height, IppFormat.ippFormat_32f_C4
                                , rowBorder
                                , true, "1");
                        }

                        //Les 2 étapes tournent le plus longtemps possible
                        for (int i = 0; i < iters; i++)
                        {
                            // Each iteration runs one pass over all tiles, then the column strips,
                            // then the row strips, all writing into fg_upper and bg_upper.
                            if (Cancelled || token.IsCancellationRequested)
                                break;
                            // Snapshots the current estimate around every strip before the tiles
                            // change it, so the strip passes below read the values from the start
                            // of this iteration, not those the tile pass just wrote.
                            for (int j = 0; j < columns.Length; j++)
                            {
                                var col = columns[j];
                                IPP.Copy_32f_C4R(fg_upper[col.X, col.Y], fg_upper.Stride, fg_spaces[j], fg_spaces[j].Stride, fg_spaces[j].BoundsWithBorder);
                                IPP.Copy_32f_C4R(bg_upper[col.X, col.Y], bg_upper.Stride, bg_spaces[j], bg_spaces[j].Stride, bg_spaces[j].BoundsWithBorder);
                            }
                            for (int j = 0; j < rows.Length; j++)
                            {
                                var row = rows[j];
                                IPP.Copy_32f_C4R(fg_upper[row.X, row.Y], fg_upper.Stride, fg_spaces_S[j], fg_spaces_S[j].Stride, fg_spaces_S[j].BoundsWithBorder);
                                IPP.Copy_32f_C4R(bg_upper[row.X, row.Y], bg_upper.Stride, bg_spaces_S[j], bg_spaces_S[j].Stride, bg_spaces_S[j].BoundsWithBorder);
                            }

                            //Dans un premier temps, on fait toutes les tuiles "centrales"
                            for (int j = 0; j < tiles.Length; j++)
                            {
                                // Cancellation is checked per tile; breaking leaves some tiles of
                                // this iteration refined and others not.
                                if (Cancelled || token.IsCancellationRequested)
                                    break;

                                // Tiles are separated by strips, so a tile's one-pixel
                                // neighbourhood lies in strips the tile pass never writes, and the
                                // tile order does not change the result.
                                var tile = tiles[j];
                                var tileBorder = new Int32Thickness();
                                tile.SafeInflate((Int32Thickness)1, imageSize, out tileBorder);
                                // Output buffers sized to the tile plus its border, created and
                                // disposed per tile because tile sizes can differ between the
                                // body, last row and last column.
                                var fg_t = new IppImage(tile.Width, tile.Height, IppFormat.ippFormat_32f_C4
                                    , tileBorder
                                    , true, "1");
                                var bg_t = new IppImage(tile.Width, tile.Height, IppFormat.ippFormat_32f_C4
                                    , tileBorder
                                    , true, "1");
                                // Extracts this tile of the level, with a one-pixel border,
                                // converted to the float format the native routine expects, for
                                // colour and alpha.
                                using (var rgba_t = IppImage.Create(rgba, tile, (Int32Thickness)1, IppFormat.ippFormat_32f_C4))
                                using (var alpha_t = IppImage.Create(alpha, tile, (Int32Thickness)1, IppFormat.ippFormat_32f_C1))
                                {

                                    // Reads the shared estimate at the tile's origin as input, so
                                    // pixels beyond the tile come from the current fg_upper and
                                    // bg_upper, and writes the refined tile to fg_t and bg_t.
                                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                                        (IntPtr)rgba_t, rgba_t.Stride,
                                        (IntPtr)alpha_t, alpha_t.Stride,
                                        fg_upper[tile.X, tile.Y], fg_upper.Stride,
                                        bg_upper[tile.X, tile.Y], bg_upper.Stride,
                                        (IntPtr)fg_t, fg_t.Stride,
                                        (IntPtr)bg_t, bg_t.Stride,
                                        rgba_t.BoundsWithBorder,
                                        omega, regularization,
                                        false);
                                }
                                // Only the inner bounds are copied back, so the border pixels,
                                // which belong to strips or the image edge, stay unchanged by this
                                // tile.
                                IPP.Copy_32f_C4R((IntPtr)fg_t, fg_t.Stride, fg_upper[tile.X, tile.Y], fg_upper.Stride, fg_t.Bounds);
                                IPP.Copy_32f_C4R((IntPtr)bg_t, fg_t.Stride, bg_upper[tile.X, tile.Y], bg_upper.Stride, fg_t.Bounds);
                                fg_t.Dispose();
                                bg_t.Dispose();

                                // The count advances per tile and per iteration, matching the
                                // tiles-times-iterations total computed earlier.
                                tileCounter++;
                                this.Progress?.Invoke(this, new ProgressEventArgs("", tileCounter / (double)totalTilesEvents));
                            }

                            //Puis les tuiles "verticales le long des bords"
                            if (!Cancelled && !token.IsCancellationRequested && columns.Length > 0)
                            {
                                // Every column strip is border wide and full height, so one pair
                                // of output buffers sized from the first column serves all of
                                // them.
                                var fg_t = new IppImage(columns[0].Width, columns[0].Height, IppFormat.ippFormat_32f_C4, (Int32Thickness)1, true, "1");
                                var bg_t = new IppImage(columns[0].Width, columns[0].Height, IppFormat.ippFormat_32f_C4, (Int32Thickness)1, true, "1");
                                for (int j = 0; j < columns.Length; j++)
                                {
                                    var col = columns[j];
                                    using (var rgba_t = IppImage.Create(rgba, col, (Int32Thickness)1, IppFormat.ippFormat_32f_C4))
                                    using (var alpha_t = IppImage.Create(alpha, col, (Int32Thickness)1, IppFormat.ippFormat_32f_C1))
                                    {
                                        // Input comes from this column's snapshot, not from
                                        // fg_upper, so the strip is refined from the estimate as
                                        // it stood before this iteration's tile pass.
                                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                                        (IntPtr)rgba_t, rgba_t.Stride,
                                        (IntPtr)alpha_t, alpha_t.Stride,
                                        fg_spaces[j], fg_spaces[j].Stride,
                                        bg_spaces[j], bg_spaces[j].Stride,
                                        (IntPtr)fg_t, fg_t.Stride,
                                        (IntPtr)bg_t, bg_t.Stride,
                                        rgba_t.BoundsWithBorder,
                                        omega, regularization,
                                        false);
                                    }
                                    // Writes the refined strip into the shared estimate; a later
                                    // row strip that crosses this column reads its own snapshot,
                                    // taken earlier.
                                    IPP.Copy_32f_C4R((IntPtr)fg_t, fg_t.Stride, fg_upper[col.X, col.Y], fg_upper.Stride, fg_t.Bounds);
                                    IPP.Copy_32f_C4R((IntPtr)bg_t, fg_t.Stride, bg_upper[col.X, col.Y], bg_upper.Stride, fg_t.Bounds);
                                }
                                fg_t.Dispose();
                                bg_t.Dispose();
                            }
                            //Puis les tuiles "horizontales le long des bords"
                            if (!Cancelled && !token.IsCancellationRequested && rows.Length > 0)
                            {
                                // Row strips are all full width and border tall, so one buffer
                                // pair again serves every row.
                                var fg_t = new IppImage(rows[0].Width, rows[0].Height, IppFormat.ippFormat_32f_C4, (Int32Thickness)1, true, "1");
                                var bg_t = new IppImage(rows[0].Width, rows[0].Height, IppFormat.ippFormat_32f_C4, (Int32Thickness)1, true, "1");
                                for (int j = 0; j < rows.Length; j++)
                                {
                                    var row = rows[j];
                                    using (var rgba_t = IppImage.Create(rgba, row, (Int32Thickness)1, IppFormat.ippFormat_32f_C4))
                                    using (var alpha_t = IppImage.Create(alpha, row, (Int32Thickness)1, IppFormat.ippFormat_32f_C1))
                                    {
                                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                                        (IntPtr)rgba_t, rgba_t.Stride,
                                        (IntPtr)alpha_t, alpha_t.Stride,
                                        fg_spaces_S[j], fg_spaces_S[j].Stride,
                                        bg_spaces_S[j], bg_spaces_S[j].Stride,
                                        (IntPtr)fg_t, fg_t.Stride,
                                        (IntPtr)bg_t, bg_t.Stride,
                                        rgba_t.BoundsWithBorder,
                                        omega, regularization,
                                        false);
                                    }
                                    // Row results are written last, so where a row and a column
                                    // cross, the row pass's value is the one kept.
                                    IPP.Copy_32f_C4R((IntPtr)fg_t, fg_t.Stride, fg_upper[row.X, row.Y], fg_upper.Stride, fg_t.Bounds);
                                    IPP.Copy_32f_C4R((IntPtr)bg_t, fg_t.Stride, bg_upper[row.X, row.Y], bg_upper.Stride, fg_t.Bounds);
                                }
                                fg_t.Dispose();
                                bg_t.Dispose();
                            }
                        }

                        // Strip buffers are released once the level's iterations end, including
                        // after a cancelled break.
                        for (int j = 0; j < columns.Length; j++)
                        {
                            fg_spaces[j].Dispose();
                            bg_spaces[j].Dispose();
                        }
                        for (int j = 0; j < rows.Length; j++)
                        {
                            fg_spaces_S[j].Dispose();
                            bg_spaces_S[j].Dispose();
                        }

                        #endregion
                        // Marks the level done so the whole-image code below is skipped.
                        tiled = true;
                    }
                }
                // Runs for small levels, for levels that fit in one tile, and for any level whose
                // iteration count differs from n_big_iterations.
                if (!tiled)
                {
                    // Each loop iteration below makes two passes, so halving keeps the pass count
                    // near the requested one: 10 gives 5 loops and 10 passes, 3 gives 1 loop and 2
                    // passes, and 1 gives no pass at all.
                    nIters /= 2;
                    #region Code Non Tilé
                    // A second buffer pair for ping-pong passes; the routine reads one pair and
                    // writes the other, never the same buffer.
                    IppImage fg_upper2 = fg_upper.Clone(false);
                    IppImage bg_upper2 = bg_upper.Clone(false);
                    // Converts the whole level, colour and alpha, to float with a one-pixel
                    // border, once for all passes of this level.
                    using (var rgba_l = IppImage.Create(this._levels[level], this._levels[level].Bounds(), (Int32Thickness)1, IppFormat.ippFormat_32f_C4))
                    using (var alpha_l = IppImage.Create(this._levelAlphas[level], this._levelAlphas[level].Bounds(), (Int32Thickness)1, IppFormat.ippFormat_32f_C1))
                    {
                        for (int i = 0; i < nIters; ++i)
                        {
                            // First pass writes into the second buffers from the current estimate.
                            IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                                (IntPtr)rgba_l, rgba_l.Stride,
                                (IntPtr)alpha_l, alpha_l.Stride,
                                fg_upper, fg_upper.Stride,
                                bg_upper, bg_upper.Stride,
                                (IntPtr)fg_upper2, fg_upper2.Stride,
                                (IntPtr)bg_upper2, bg_upper2.Stride,
                                rgba_l.Bounds,
                                omega, regularization,
                                false);

                            // Second pass writes back into fg_upper and bg_upper, so after each
                            // loop iteration the newest estimate is in the buffers that are kept.
                            IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                                (IntPtr)rgba_l, rgba_l.Stride,
                                (IntPtr)alpha_l, alpha_l.Stride,
                                fg_upper2, fg_upper2.Stride,
                                bg_upper2, bg_upper2.Stride,
                                (IntPtr)fg_upper, fg_upper.Stride,
                                (IntPtr)bg_upper, bg_upper.Stride,
                                rgba_l.Bounds,
                                omega, regularization,
                                false);
                        }

                    }
                    fg_upper2.Dispose();
                    bg_upper2.Dispose();
                    #endregion
                }

                // The refined estimate is handed on as the next level's starting point, and
                // disposed there once enlarged.
                fg_lower = fg_upper;
                bg_lower = bg_upper;
            }
            // After level 0 these are full size; after a cancellation they hold the last estimate
            // that was assigned, possibly coarser.
            fgd = fg_lower;
            bgd = bg_lower;

            // Cancelled is never set inside this method, so the result reflects the token alone.
            return Cancelled || token.IsCancellationRequested;
        }

        /// <summary>
        /// Same coarse-to-fine tiled estimation as EstimateTiled, but every buffer is 8-bit
        /// three-channel colour with 8-bit single-channel alpha, and the native copy and compute
        /// routines are the 8u variants.
        /// </summary>
        public bool EstimateTiled_8u_C3R(out IppImage fgd, out IppImage bgd, int tileWidth = 512, int tileHeight = 512, CancellationToken token = default, float omega = 0.1f, float regularization = 0.005f, int n_small_iterations = 10, int n_big_iterations = 2, int small_size = 32)
        {
            var Cancelled = false;

            // 8-bit 1x1 seed, enlarged by the first level like the float seed.
            IppImage fg_lower = new IppImage(1, 1, IppFormat.ippFormat_8u_C3);
            IppImage bg_lower = new IppImage(1, 1, IppFormat.ippFormat_8u_C3);

            // Layouts and iteration counts per level, as in the float method, feeding the same
            // progress total.
            var levelInfo = new (Int32Rect[] tiles, Int32Rect[] columns, Int32Rect[] rows, int iters)[LevelCount];
            for (int i = LevelCount - 1; i >= 0; i--)
            {
                IppMemoryBitmap rgba = this._levels[i];
                var imageSize = rgba.Size();
                var nIters = imageSize.Width <= small_size && imageSize.Height <= small_size ? n_small_iterations : n_big_iterations;
                Subdivise(imageSize, tileWidth, tileHeight, out var tiles, out var columns, out var rows, 1);

                levelInfo[i] = (tiles, columns, rows, nIters);
            }

            var totalTilesEvents = levelInfo.Where(l => l.iters == n_big_iterations).Sum(l => l.tiles.Length * l.iters);
            int tileCounter = 0;

            // Processing order, cancellation points and the hand-off between levels match
            // EstimateTiled exactly.
            for (int level = LevelCount - 1; level >= 0; level--)
            {
                if (Cancelled || token.IsCancellationRequested)
                    break;

                IppMemoryBitmap rgba = this._levels[level];
                IppMemoryBitmap alpha = this._levelAlphas[level];

                var imageSize = rgba.Size();
                IppImage fg_upper = IppImage.ResizeNearest(fg_lower, imageSize);
                IppImage bg_upper = IppImage.ResizeNearest(bg_lower, imageSize);

                fg_lower.Dispose();
                bg_lower.Dispose();

                var nIters = imageSize.Width <= small_size && imageSize.Height <= small_size ? n_small_iterations : n_big_iterations;
                var tiled = false;
                // The same tiling rule applies: big iteration count and a level larger than one
                // tile.
                if (nIters == n_big_iterations)
                {
                    //Si Taille < Taille Minimum = 512x512, on ne fait pas le tile 2x2, on considère que l'image suffit à remplir la RAM
                    if (imageSize.Width > tileWidth || imageSize.Height > tileHeight)
                    {
                        #region Code Tilé

                        var (tiles, columns, rows, iters) = levelInfo[level];

                        var fg_spaces = new IppImage[columns.Length];
                        var bg_spaces = new IppImage[columns.Length];

                        var fg_spaces_S = new IppImage[rows.Length];
                        var bg_spaces_S = new IppImage[rows.Length];

                        for (int i = 0; i < columns.Length; i++)
                        {
                            var col = columns[i];
                            var colBorder = new Int32Thickness();
                            col.SafeInflate((Int32Thickness)1, imageSize, out colBorder);
                            fg_spaces[i] = new IppImage(col.Width, col.Height, IppFormat.ippFormat_8u_C3
                                , colBorder
                                , true, "1");
                            bg_spaces[i] = new IppImage(col.Width, col.Height, IppFormat.ippFormat_8u_C3
                                , colBorder
                                , true, "1");
                        }
                        for (int i = 0; i < rows.Length; i++)
                        {
                            var row = rows[i];
                            Int32Thickness rowBorder = new Int32Thickness();
                            row.SafeInflate((Int32Thickness)1, imageSize, out rowBorder);
                            fg_spaces_S[i] = new IppImage(row.Width, row.Height, IppFormat.ippFormat_8u_C3
                                , rowBorder
                                , true, "1");
                            bg_spaces_S[i] = new IppImage(row.Width, row.Height, IppFormat.ippFormat_8u_C3
                                , rowBorder
                                , true, "1");
                        }

                        //Les 2 étapes tournent le plus longtemps possible
                        for (int i = 0; i < iters; i++)
                        {
                            if (Cancelled || token.IsCancellationRequested)
                                break;
                            for (int j = 0; j < columns.Length; j++)
                            {
                                var col = columns[j];
                                // Refreshes the 8-bit strip snapshots before the tile pass of this
                                // iteration changes the estimate.
                                IPP.Copy_8u_C3R(fg_upper[col.X, col.Y], fg_upper.Stride, fg_spaces[j], fg_spaces[j].Stride, fg_spaces[j].BoundsWithBorder);
                                IPP.Copy_8u_C3R(bg_upper[col.X, col.Y], bg_upper.Stride, bg_spaces[j], bg_spaces[j].Stride, bg_spaces[j].BoundsWithBorder);
                            }
                            for (int j = 0; j < rows.Length; j++)
                            {
                                var row = rows[j];
                                IPP.Copy_8u_C3R(fg_upper[row.X, row.Y], fg_upper.Stride, fg_spaces_S[j], fg_spaces_S[j].Stride, fg_spaces_S[j].BoundsWithBorder);
                                IPP.Copy_8u_C3R(bg_upper[row.X, row.Y], bg_upper.Stride, bg_spaces_S[j], bg_spaces_S[j].Stride, bg_spaces_S[j].BoundsWithBorder);
                            }

                            //Dans un premier temps, on fait toutes les tuiles "centrales"
                            for (int j = 0; j < tiles.Length; j++)
                            {
                                if (Cancelled || token.IsCancellationRequested)
                                    break;

                                var tile = tiles[j];
                                var tileBorder = new Int32Thickness();
                                tile.SafeInflate((Int32Thickness)1, imageSize, out tileBorder);
                                var fg_t = new IppImage(tile.Width, tile.Height, IppFormat.ippFormat_8u_C3
                                    , tileBorder
                                    , true, "1");
                                var bg_t = new IppImage(tile.Width, tile.Height, IppFormat.ippFormat_8u_C3
                                    , tileBorder
                                    , true, "1");
                                // Tile colour and alpha are extracted in 8-bit formats, so no
                                // float conversion takes place in this method.
                                using (var rgba_t = IppImage.Create(rgba, tile, (Int32Thickness)1, IppFormat.ippFormat_8u_C3))
                                using (var alpha_t = IppImage.Create(alpha, tile, (Int32Thickness)1, IppFormat.ippFormat_8u_C1))
                                {

                                    // The 8u routine reads the shared estimate around the tile and
                                    // writes the refined tile to fg_t and bg_t.
                                    IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(
                                        (IntPtr)rgba_t, rgba_t.Stride,
                                        (IntPtr)alpha_t, alpha_t.Stride,
                                        fg_upper[tile.X, tile.Y], fg_upper.Stride,
                                        bg_upper[tile.X, tile.Y], bg_upper.Stride,
                                        (IntPtr)fg_t, fg_t.Stride,
                                        (IntPtr)bg_t, bg_t.Stride,
                                        rgba_t.BoundsWithBorder,
                                        omega, regularization,
                                        false);
                                }
                                // Inner bounds only, so strip pixels keep their values until the
                                // strip passes.
                                IPP.Copy_8u_C3R((IntPtr)fg_t, fg_t.Stride, fg_upper[tile.X, tile.Y], fg_upper.Stride, fg_t.Bounds);
                                IPP.Copy_8u_C3R((IntPtr)bg_t, fg_t.Stride, bg_upper[tile.X, tile.Y], bg_upper.Stride, fg_t.Bounds);
                                fg_t.Dispose();
                                bg_t.Dispose();

                                tileCounter++;
                                this.Progress?.Invoke(this, new ProgressEventArgs("", tileCounter / (double)totalTilesEvents));
                            }

                            //Puis les tuiles "verticales le long des bords"
                            if (!Cancelled && !token.IsCancellationRequested && columns.Length > 0)
                            {
                                // One buffer pair shared by all column strips, since they all have
                                // the same size.
                                var fg_t = new IppImage(columns[0].Width, columns[0].Height, IppFormat.ippFormat_8u_C3, (Int32Thickness)1, true, "1");
                                var bg_t = new IppImage(columns[0].Width, columns[0].Height, IppFormat.ippFormat_8u_C3, (Int32Thickness)1, true, "1");
                                for (int j = 0; j < columns.Length; j++)
                                {
                                    var col = columns[j];
                                    using (var rgba_t = IppImage.Create(rgba, col, (Int32Thickness)1, IppFormat.ippFormat_8u_C3))
                                    using (var alpha_t = IppImage.Create(alpha, col, (Int32Thickness)1, IppFormat.ippFormat_8u_C1))
                                    {
                                        // Column strips are refined from their snapshots, as in
                                        // the float method.
                                        IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(
                                        (IntPtr)rgba_t, rgba_t.Stride,
                                        (IntPtr)alpha_t, alpha_t.Stride,
                                        fg_spaces[j], fg_spaces[j].Stride,
                                        bg_spaces[j], bg_spaces[j].Stride,
                                        (IntPtr)fg_t, fg_t.Stride,
                                        (IntPtr)bg_t, bg_t.Stride,
                                        rgba_t.BoundsWithBorder,
                                        omega, regularization,
                                        false);
                                    }
                                    IPP.Copy_8u_C3R((IntPtr)fg_t, fg_t.Stride, fg_upper[col.X, col.Y], fg_upper.Stride, fg_t.Bounds);
                                    IPP.Copy_8u_C3R((IntPtr)bg_t, fg_t.Stride, bg_upper[col.X, col.Y], bg_upper.Stride, fg_t.Bounds);
                                }
                                fg_t.Dispose();
                                bg_t.Dispose();
                            }
                            //Puis les tuiles "horizontales le long des bords"
                            if (!Cancelled && !token.IsCancellationRequested && rows.Length > 0)
                            {
                                var fg_t = new IppImage(rows[0].Width, rows[0].Height, IppFormat.ippFormat_8u_C3, (Int32Thickness)1, true, "1");
                                var bg_t = new IppImage(rows[0].Width, rows[0].Height, IppFormat.ippFormat_8u_C3, (Int32Thickness)1, true, "1");
                                for (int j = 0; j < rows.Length; j++)
                                {
                                    var row = rows[j];
                                    using (var rgba_t = IppImage.Create(rgba, row, (Int32Thickness)1, IppFormat.ippFormat_8u_C3))
                                    using (var alpha_t = IppImage.Create(alpha, row, (Int32Thickness)1, IppFormat.ippFormat_8u_C1))
                                    {
                                        // Row strips are refined last from their own snapshots.
                                        IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(
                                        (IntPtr)rgba_t, rgba_t.Stride,
                                        (IntPtr)alpha_t, alpha_t.Stride,
                                        fg_spaces_S[j], fg_spaces_S[j].Stride,
                                        bg_spaces_S[j], bg_spaces_S[j].Stride,
                                        (IntPtr)fg_t, fg_t.Stride,
                                        (IntPtr)bg_t, bg_t.Stride,
                                        rgba_t.BoundsWithBorder,
                                        omega, regularization,
                                        false);
                                    }
                                    IPP.Copy_8u_C3R((IntPtr)fg_t, fg_t.Stride, fg_upper[row.X, row.Y], fg_upper.Stride, fg_t.Bounds);
                                    IPP.Copy_8u_C3R((IntPtr)bg_t, fg_t.Stride, bg_upper[row.X, row.Y], bg_upper.Stride, fg_t.Bounds);
                                }
                                fg_t.Dispose();
                                bg_t.Dispose();
                            }
                        }

                        for (int j = 0; j < columns.Length; j++)
                        {
                            fg_spaces[j].Dispose();
                            bg_spaces[j].Dispose();
                        }
                        for (int j = 0; j < rows.Length; j++)
                        {
                            fg_spaces_S[j].Dispose();
                            bg_spaces_S[j].Dispose();
                        }

                        #endregion
                        tiled = true;
                    }
                }
                // Whole-level ping-pong in 8-bit; pass counts follow the same halving as the float
                // method.
                if (!tiled)
                {
                    nIters /= 2;
                    #region Code Non Tilé
                    // Second 8-bit buffer pair that the two passes alternate with.
                    IppImage fg_upper2 = fg_upper.Clone(false);
                    IppImage bg_upper2 = bg_upper.Clone(false);
                    using (var rgba_l = IppImage.Create(this._levels[level], this._levels[level].Bounds(), (Int32Thickness)1, IppFormat.ippFormat_8u_C3))
                    using (var alpha_l = IppImage.Create(this._levelAlphas[level], this._levelAlphas[level].Bounds(), (Int32Thickness)1, IppFormat.ippFormat_8u_C1))
                    {
                        for (int i = 0; i < nIters; ++i)
                        {
                            IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(
                                (IntPtr)rgba_l, rgba_l.Stride,
                                (IntPtr)alpha_l, alpha_l.Stride,
                                fg_upper, fg_upper.Stride,
                                bg_upper, bg_upper.Stride,
                                (IntPtr)fg_upper2, fg_upper2.Stride,
                                (IntPtr)bg_upper2, bg_upper2.Stride,
                                rgba_l.Bounds,
                                omega, regularization,
                                false);

                            // Ends each loop iteration with the result back in fg_upper and
                            // bg_upper.
                            IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(
                                (IntPtr)rgba_l, rgba_l.Stride,
                                (IntPtr)alpha_l, alpha_l.Stride,
                                fg_upper2, fg_upper2.Stride,
                                bg_upper2, bg_upper2.Stride,
                                (IntPtr)fg_upper, fg_upper.Stride,
                                (IntPtr)bg_upper, bg_upper.Stride,
                                rgba_l.Bounds,
                                omega, regularization,
                                false);
                        }

                    }
                    fg_upper2.Dispose();
                    bg_upper2.Dispose();
                    #endregion
                }

                fg_lower = fg_upper;
                bg_lower = bg_upper;
            }
            // Assigned even when cancelled, possibly at a coarser level's size.
            fgd = fg_lower;
            bgd = bg_lower;

            return Cancelled || token.IsCancellationRequested;
        }
        /// <summary>
        /// Refines every level as a whole in 32-bit float, without tiling, progress or
        /// cancellation, so fgd and bgd always end at level 0's size. Converts each level's 8-bit
        /// colour and alpha to float itself before refining.
        /// </summary>
        public void Estimate(out IppImage fgd, out IppImage bgd, float omega = 0.1f, float regularization = 0.005f, int n_small_iterations = 10, int n_big_iterations = 2, int small_size = 32)
        {
            IppImage fg_lower = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            IppImage bg_lower = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);

            for (int level = LevelCount - 1; level >= 0; level--)
            {
                IppMemoryBitmap rgba = this._levels[level];
                IppMemoryBitmap alpha = this._levelAlphas[level];

                var imageSize = rgba.Size();
                // Float buffers for this level, created and disposed within the same level
                // iteration.
                IppImage rgba32f = new IppImage(imageSize.Width, imageSize.Height
                , IppFormat.ippFormat_32f_C4);
                IppImage alpha_32f = new IppImage(imageSize.Width, imageSize.Height
                    , IppFormat.ippFormat_32f_C1);
                // IPP scaling maps the 8-bit range onto 0 to 1; the AC4 variant converts the three
                // colour channels and leaves the fourth channel of the destination untouched.
                IPP.Scale_8u32f_C3AC4R(rgba.Buffer, rgba.Stride
                    , (IntPtr)rgba32f, rgba32f.Stride, rgba.Bounds(), 0f, 1f);
                // Alpha is scaled the same way into a single-channel float image.
                IPP.Scale_8u32f_C1R(alpha.Buffer, alpha.Stride
                    , (IntPtr)alpha_32f, alpha_32f.Stride
                    , alpha.Bounds(), 0f, 1f);

                // Enlarges the previous level's estimate to this level's size before refining it.
                IppImage fg_upper = IppImage.ResizeNearest(fg_lower, imageSize);
                IppImage bg_upper = IppImage.ResizeNearest(bg_lower, imageSize);

                fg_lower.Dispose();
                bg_lower.Dispose();

                var nIters = imageSize.Width <= small_size && imageSize.Height <= small_size ? n_small_iterations : n_big_iterations;
                // Two passes per loop iteration, so 10 small iterations give 5 loops, and a big
                // count of 2 gives 1 loop.
                nIters /= 2;

                IppImage fg_upper2 = fg_upper.Clone(false);
                IppImage bg_upper2 = bg_upper.Clone(false);
                // Ping-pongs between the two buffer pairs, ending each loop iteration with the
                // newest estimate in fg_upper and bg_upper.
                for (int i = 0; i < nIters; ++i)
                {
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R((IntPtr)rgba32f, rgba32f.Stride
                    , (IntPtr)alpha_32f, alpha_32f.Stride
                        , fg_upper, fg_upper.Stride
                        , bg_upper, bg_upper.Stride
                        , (IntPtr)fg_upper2, fg_upper2.Stride
                        , (IntPtr)bg_upper2, bg_upper2.Stride
                        , rgba32f.Bounds
                        , omega, regularization, false);
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R((IntPtr)rgba32f, rgba32f.Stride
                        , (IntPtr)alpha_32f, alpha_32f.Stride
                        , fg_upper2, fg_upper2.Stride
                        , bg_upper2, bg_upper2.Stride
                        , (IntPtr)fg_upper, fg_upper.Stride
                        , (IntPtr)bg_upper, bg_upper.Stride
                        , rgba32f.Bounds
                        , omega, regularization, false);
                }
                fg_upper2.Dispose();
                bg_upper2.Dispose();

                // Float copies of the level are only needed during its passes.
                rgba32f.Dispose();
                alpha_32f.Dispose();

                fg_lower = fg_upper;
                bg_lower = bg_upper;
            }
            // The last level processed is level 0, so these match the original image's size.
            fgd = fg_lower;
            bgd = bg_lower;
        }
    }
}
