/*
 * Refines a filled field in the manner of PatchMatch. Each pass scans positions in alternating
 * order, tries the matches propagated from the neighbor already visited in that pass, then tries
 * random candidates in windows that halve around the current best, and stores the best result.
 * Minimize calls Minimize2 for top-left-anchored (trimmed) patches and otherwise runs its own loop
 * over the whole field with CheckAcceptLink2. Both read and write src_m through GetPatch and
 * SetPatch, so a result written at one position feeds the positions visited later in the same
 * pass.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public partial class ReferenceNearestNeighborField
{
    /// <summary>
    /// Measures candidate (nx, ny) for position (x, y) with the current best mI as the cutoff, and
    /// replaces the best only when strictly lower. A candidate equal to the position itself is
    /// skipped, so a patch never matches itself; since Distance returns the cutoff once reached, a
    /// cut-off candidate never wins.
    /// </summary>
    private void CheckAcceptLink2(int x, int y, ref int mX, ref int mY, ref uint mI, int nx, int ny)
    {
        if (x != nx || y != ny)
        {
            uint distance = Distance(x, y, nx, ny, mI);
            if (distance < mI)
            {
                mX = nx;
                mY = ny;
                mI = distance;
            }
        }
    }

    /// <summary>
    /// Always false, and with checkForbidden off it is not consulted.
    /// </summary>
    private bool IsForbidden(int x, int y)
    {
        return false;
    }

    /// <summary>
    /// A source is invalid when its anchored patch overlaps the mask.
    /// </summary>
    private bool IsInvalidSource(int x, int y)
    {
        return IsHole(x, y);
    }

    /// <summary>
    /// Source and target rows and pixels all come from SourceImage, because the field matches the
    /// image against itself.
    /// </summary>
    private nint GetSourceRow(int index)
    {
        return SourceImage[index];
    }

    private nint GetTargetRow(int index)
    {
        return SourceImage[index];
    }

    private nint GetSourcePixel(int x, int y)
    {
        return SourceImage[x, y];
    }

    private nint GetTargetPixel(int x, int y)
    {
        return SourceImage[x, y];
    }

    /// <summary>
    /// Runs nn_iters passes over the GetBox region. offset_iter shifts which passes run backward,
    /// so a caller can keep the alternation going across calls.
    /// </summary>
    public void Minimize2(int nn_iters, int offset_iter = 0)
    {
        Int32Rect box = GetBox(SourceImage, null, PatchSize);
        int boxLeft = box.X;
        int boxTop = box.Y;
        int boxRight = Int32RectExtensions.Right(box);
        int boxBottom = Int32RectExtensions.Bottom(box);
        int width = SourceImage.Width;
        int height = SourceImage.Height;
        int rangeX = width - PatchSize + 1;
        int rangeY = height - PatchSize + 1;
        int maxSearchRadius = int.MaxValue;
        int minSearchRadius = 1;
        double searchRatio = 0.5;
        bool useConstraints = true;
        bool checkForbidden = false;
        bool checkHoles = true;
        int fieldWidth = src_m.Width;
        int fieldHeight = src_m.Height;
        for (int i = 0; i < nn_iters; i++)
        {
            // Draws and discards one random number at the start of each pass.
            rand.Next();
            int yStart = boxTop;
            int yEnd = boxBottom;
            int yStep = 1;
            int xStart = boxLeft;
            int xEnd = boxRight;
            int xStep = 1;
            // Odd passes scan right-to-left and bottom-to-top so good matches spread in both
            // directions; neighborDx and neighborDy then point at the neighbor already visited in
            // the current pass.
            if ((i + offset_iter) % 2 == 1)
            {
                xStart = boxRight - 1;
                xEnd = boxLeft - 1;
                xStep = -1;
                yStart = boxBottom - 1;
                yEnd = boxTop - 1;
                yStep = -1;
            }
            int neighborDx = -xStep;
            int neighborDy = -yStep;
            int maxDimension = Math.Max(width, height);
            int searchRadius = maxSearchRadius;
            if (searchRadius > maxDimension)
            {
                searchRadius = maxDimension;
            }
            for (int y = yStart; y != yEnd; y += yStep)
            {
                for (int x = xStart; x != xEnd; x += xStep)
                {
                    Patch patch = GetPatch(x, y);
                    int bestX = patch.OffsetX;
                    int bestY = patch.OffsetY;
                    int bestDistance = (int)patch.Distance;
                    // A zero distance is an exact match that cannot improve, so the position is
                    // left as is.
                    if (bestDistance == 0)
                    {
                        continue;
                    }
                    // The unsigned cast also turns -1 into a large value, so this single compare
                    // rejects both edges.
                    if ((uint)(x + neighborDx) < (uint)(fieldWidth - PatchSize))
                    {
                        Patch horizontal = GetPatch(x + neighborDx, y);
                        int candidateX = horizontal.OffsetX;
                        int candidateY = horizontal.OffsetY;
                        // Shifts the neighbor's match back by one step so it lines up with this
                        // position. On a forward pass, a left neighbor matched to column 40
                        // proposes column 41.
                        candidateX -= neighborDx;
                        if ((candidateX != bestX || candidateY != bestY) && (uint)candidateX < (uint)(width - PatchSize + 1) && (!useConstraints || ((!checkHoles || !IsInvalidSource(candidateX, candidateY)) && (!checkForbidden || !IsForbidden(x + neighborDx, y)))))
                        {
                            int distance = (int)Distance(x, y, candidateX, candidateY);
                            if (distance < bestDistance)
                            {
                                bestDistance = distance;
                                bestX = candidateX;
                                bestY = candidateY;
                            }
                        }
                    }
                    if ((uint)(y + neighborDy) < (uint)(fieldHeight - PatchSize))
                    {
                        Patch vertical = GetPatch(x, y + neighborDy);
                        int candidateX2 = vertical.OffsetX;
                        int candidateY2 = vertical.OffsetY;
                        candidateY2 -= neighborDy;
                        if ((candidateX2 != bestX || candidateY2 != bestY) && (uint)candidateY2 < (uint)(height - PatchSize + 1) && (!useConstraints || ((!checkHoles || !IsInvalidSource(candidateX2, candidateY2)) && (!checkForbidden || !IsForbidden(x, y + neighborDy)))))
                        {
                            int distance2 = (int)Distance(x, y, candidateX2, candidateY2);
                            if (distance2 < bestDistance)
                            {
                                bestDistance = distance2;
                                bestX = candidateX2;
                                bestY = candidateY2;
                            }
                        }
                    }
                    // Random search: the radius starts at the larger image side and halves until
                    // it drops below 1, for example 200, 100, 50, 25, 12, 6, 3, 1. The window is
                    // clamped to valid anchors, candidates that repeat the best or fall in a hole
                    // are skipped, and the best distance is passed as the cutoff.
                    for (int radius = searchRadius; radius >= minSearchRadius; radius = (int)((double)radius * searchRatio))
                    {
                        int minX = Math.Max(bestX - radius, 0);
                        int maxX = Math.Min(bestX + radius + 1, rangeX);
                        int minY = Math.Max(bestY - radius, 0);
                        int maxY = Math.Min(bestY + radius + 1, rangeY);
                        int randomX = minX + rand.Next() % (maxX - minX);
                        int randomY = minY + rand.Next() % (maxY - minY);
                        if ((randomX == bestX && randomY == bestY) || (useConstraints && ((checkHoles && IsInvalidSource(randomX, randomY)) || (checkForbidden && IsForbidden(x, y + neighborDy)))))
                        {
                            continue;
                        }
                        int distance3 = (int)Distance(x, y, randomX, randomY, (uint)bestDistance);
                        if (distance3 < bestDistance)
                        {
                            bestDistance = distance3;
                            bestX = randomX;
                            bestY = randomY;
                        }
                    }
                    // The stored distance is the best one found, so later positions that propagate
                    // from here see an up-to-date value.
                    SetPatch(x, y, bestX, bestY, (uint)bestDistance);
                }
            }
        }
    }

    /// <summary>
    /// For centered patches, offsets range over the whole field and holes are not skipped; masked
    /// source pixels only add MaxPixelDistance through Distance.
    /// </summary>
    public void Minimize(int pm_iters)
    {
        if (trimPatch)
        {
            Minimize2(pm_iters);
            return;
        }
        int maxRadius = Math.Max(Width, Height);
        for (int i = 0; i < pm_iters; i++)
        {
            int yStart = 0;
            int yEnd = Height;
            int yStep = 1;
            int xStart = 0;
            int xEnd = Width;
            int xStep = 1;
            if (i % 2 == 1)
            {
                xStart = xEnd - 1;
                xEnd = -1;
                xStep = -1;
                yStart = yEnd - 1;
                yEnd = -1;
                yStep = -1;
            }
            for (int j = yStart; j != yEnd; j += yStep)
            {
                for (int k = xStart; k != xEnd; k += xStep)
                {
                    Patch patch = GetPatch(k, j);
                    int offsetX = patch.OffsetX;
                    int offsetY = patch.OffsetY;
                    uint distance = patch.Distance;
                    if ((uint)(k - xStep) < (uint)Width)
                    {
                        Patch horizontal = GetPatch(k - xStep, j);
                        // Adding xStep lines the neighbor's match up with this position; the
                        // candidate is kept only if it stays inside the field.
                        int candidateX = horizontal.OffsetX + xStep;
                        int candidateY = horizontal.OffsetY;
                        if ((uint)candidateX < (uint)Width)
                        {
                            CheckAcceptLink2(k, j, ref offsetX, ref offsetY, ref distance, candidateX, candidateY);
                        }
                    }
                    if ((uint)(j - yStep) < (uint)Height)
                    {
                        Patch vertical = GetPatch(k, j - yStep);
                        int candidateX2 = vertical.OffsetX;
                        int candidateY2 = vertical.OffsetY + yStep;
                        if ((uint)candidateY2 < (uint)Height)
                        {
                            CheckAcceptLink2(k, j, ref offsetX, ref offsetY, ref distance, candidateX2, candidateY2);
                        }
                    }
                    // The window radius halves by integer division, from max(Width, Height) down
                    // to 1.
                    for (int l = maxRadius; l >= 1; l /= 2)
                    {
                        int minX = Math.Max(offsetX - l, 0);
                        int maxX = Math.Min(offsetX + l + 1, Width);
                        int minY = Math.Max(offsetY - l, 0);
                        int maxY = Math.Min(offsetY + l + 1, Height);
                        int nx = minX + rand.Next() % (maxX - minX);
                        int ny = minY + rand.Next() % (maxY - minY);
                        CheckAcceptLink2(k, j, ref offsetX, ref offsetY, ref distance, nx, ny);
                    }
                    SetPatch(k, j, offsetX, offsetY, distance);
                }
            }
        }
    }
}
