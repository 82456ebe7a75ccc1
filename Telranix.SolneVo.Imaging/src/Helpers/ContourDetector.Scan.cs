using System;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging.Helpers;

public partial class ContourDetector
{
    private unsafe byte GetMaskValue(int x, int y)
    {
        return *((byte*)_buffer + y * _stride + x);
    }

    /// <summary>
    /// Scans the 8-bit mask rows left to right, as ContourHelper2 does: a set pixel (above 128)
    /// after background with no label starts an outer trace; a background pixel after a labelled
    /// run whose label is still 0 starts a hole trace from the pixel to its left. minPoints drops
    /// contours with fewer points.
    /// </summary>
    public void GetAllContours(out List<Contour> innerContours, out List<Contour> outerContours, int minPoints = 1)
    {
        innerContours = new List<Contour>();
        outerContours = new List<Contour>();
        using IppImage labels = new IppImage(_size.Width, _size.Height, IppFormat.ippFormat_16u_C1, default(Int32Thickness), true, "1");
        ushort lastLabel = 0;
        for (int y = 0; y < _size.Height; y++)
        {
            ushort currentLabel = 0;
            for (int x = 0; x < _size.Width; x++)
            {
                if (GetMaskValue(x, y) > 128)
                {
                    if (currentLabel != 0)
                    {
                        SetLabel(labels, x, y, currentLabel);
                    }
                    else
                    {
                        currentLabel = GetLabel(labels, x, y);
                        if (currentLabel == 0)
                        {
                            lastLabel = unchecked((ushort)(lastLabel + 1));
                            currentLabel = lastLabel;
                            Contour outerContour = TraceContour(new Int32Point(x, y), 0, currentLabel, labels);
                            if (outerContour.Points.Count > minPoints - 1)
                            {
                                outerContours.Add(outerContour);
                            }
                            SetLabel(labels, x, y, currentLabel);
                        }
                    }
                }
                else if (currentLabel != 0)
                {
                    if (GetLabel(labels, x, y) == 0)
                    {
                        Contour innerContour = TraceContour(new Int32Point(x - 1, y), 1, currentLabel, labels);
                        if (innerContour.Points.Count > minPoints - 1)
                        {
                            innerContours.Add(innerContour);
                        }
                    }
                    currentLabel = 0;
                }
            }
        }
    }
}
