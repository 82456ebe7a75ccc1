/*
 * Init parses a cascade file into feature and stage arrays that DetectMultiScale reads for every
 * window; Init must succeed first, and Dispose drops the arrays so later detection throws.
 * DetectMultiScale builds integral images of the gray values and their squares once per call. For
 * each scale it rescales the feature rectangles, slides the window, skips low-contrast windows and
 * runs the stage chain in Passes. RectSum gives any rectangle sum in constant time from those
 * integral images. Raw hits are returned as they are or merged by GroupRectangles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace SolneVo.Imaging
{
    /// <summary>
    /// Viola-Jones detector over an OpenCV Haar cascade file (the "opencv-cascade-classifier" XML
    /// format with HAAR features and boosted stages), the managed face of the cascade classifier in
    /// the product's native OpenCV library. Images are scanned in gray (OpenCV's BGR weights for
    /// three or four channels) with the features scaled up by scaleFactor per pass; hits are
    /// grouped as OpenCV's groupRectangles does (eps 0.2).
    /// </summary>
    public sealed class HaarDetector : IDisposable
    {
        /// <summary>
        /// A Haar feature: Rects holds x, y, w, h per rectangle relative to the window origin and
        /// Weights one weight per rectangle, so two rectangles give 8 and 2 entries.
        /// </summary>
        private sealed class Feature
        {
            public int[] Rects;      // x, y, w, h per rect
            public float[] Weights;
        }

        /// <summary>
        /// A decision tree as parallel arrays indexed by node; a child value above zero is another
        /// node, and zero or below is a leaf whose index in Leaves is its negation.
        /// </summary>
        private sealed class WeakClassifier
        {
            public int[] Left;
            public int[] Right;
            public int[] FeatureIndex;
            public float[] Threshold;
            public float[] Leaves;
        }

        /// <summary>
        /// The leaf values of all trees are summed, and the window is rejected when the sum falls
        /// below Threshold.
        /// </summary>
        private sealed class Stage
        {
            public float Threshold;
            public WeakClassifier[] Classifiers;
        }

        /// <summary>
        /// Base window size in pixels from the cascade; detection windows are these times the
        /// current scale.
        /// </summary>
        private int _windowWidth;
        private int _windowHeight;
        /// <summary>
        /// Null until Init succeeds and again after Dispose; DetectMultiScale checks it first.
        /// </summary>
        private Stage[] _stages;
        /// <summary>
        /// Indexed by WeakClassifier.FeatureIndex, so the order of the features section is kept.
        /// </summary>
        private Feature[] _features;

        /// <summary>
        /// Loads the cascade; false when the file is missing or not a HAAR cascade of that format.
        /// </summary>
        public bool Init(string fileName)
        {
            // A missing or empty name returns false before any field is touched.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return false;
            try
            {
                var document = new XmlDocument();
                document.Load(fileName);
                // Only a cascade node whose featureType is HAAR is accepted; any other feature
                // type returns false.
                var cascade = document.SelectSingleNode("/opencv_storage/cascade");
                if (cascade == null || cascade.SelectSingleNode("featureType")?.InnerText.Trim() != "HAAR")
                    return false;

                _windowWidth = int.Parse(cascade.SelectSingleNode("width").InnerText.Trim(), CultureInfo.InvariantCulture);
                _windowHeight = int.Parse(cascade.SelectSingleNode("height").InnerText.Trim(), CultureInfo.InvariantCulture);

                var features = new List<Feature>();
                foreach (XmlNode node in cascade.SelectNodes("features/_"))
                {
                    // Passes sums only upright rectangles, so a cascade with any tilted feature is
                    // refused.
                    if (node.SelectSingleNode("tilted")?.InnerText.Trim() == "1")
                        return false;
                    // Each rectangle is five numbers, x y w h weight; the first four become ints
                    // and the fifth the weight.
                    var rects = node.SelectNodes("rects/_").Cast<XmlNode>().Select(r => Numbers(r.InnerText)).ToArray();
                    features.Add(new Feature
                    {
                        Rects = rects.SelectMany(r => r.Take(4).Select(v => (int)v)).ToArray(),
                        Weights = rects.Select(r => (float)r[4]).ToArray()
                    });
                }

                var stages = new List<Stage>();
                foreach (XmlNode stageNode in cascade.SelectNodes("stages/_"))
                {
                    var classifiers = new List<WeakClassifier>();
                    foreach (XmlNode weak in stageNode.SelectNodes("weakClassifiers/_"))
                    {
                        // internalNodes holds four numbers per node (left, right, feature index,
                        // threshold); a stump has one node, count 1, and two leaf values.
                        var nodes = Numbers(weak.SelectSingleNode("internalNodes").InnerText);
                        int count = nodes.Length / 4;
                        var classifier = new WeakClassifier
                        {
                            Left = new int[count],
                            Right = new int[count],
                            FeatureIndex = new int[count],
                            Threshold = new float[count],
                            Leaves = Numbers(weak.SelectSingleNode("leafValues").InnerText).Select(v => (float)v).ToArray()
                        };
                        for (int i = 0; i < count; i++)
                        {
                            classifier.Left[i] = (int)nodes[4 * i];
                            classifier.Right[i] = (int)nodes[4 * i + 1];
                            classifier.FeatureIndex[i] = (int)nodes[4 * i + 2];
                            classifier.Threshold[i] = (float)nodes[4 * i + 3];
                        }
                        classifiers.Add(classifier);
                    }
                    stages.Add(new Stage
                    {
                        Threshold = float.Parse(stageNode.SelectSingleNode("stageThreshold").InnerText.Trim(), CultureInfo.InvariantCulture),
                        Classifiers = classifiers.ToArray()
                    });
                }

                // The arrays are replaced only after the whole file has parsed; a cascade without
                // stages returns false.
                _features = features.ToArray();
                _stages = stages.ToArray();
                return _stages.Length > 0;
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is NullReferenceException || ex is IndexOutOfRangeException)
            {
                // Malformed numbers, missing nodes or short rectangle lists end here as a plain
                // false.
                return false;
            }
        }

        private static double[] Numbers(string text)
        {
            // A null separator array splits on any whitespace, so numbers spread over lines or
            // tabs parse the same; the invariant culture fixes the decimal point.
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Detects objects in roi of an 8-bit image with 1, 3 or 4 channels (cvType as
        /// CV_MAKETYPE(CV_8U, channels)). Windows grow by scaleFactor from the cascade size (or
        /// minWidth x minHeight) up to maxWidth x maxHeight (0: the roi). A hit needs more than
        /// minNeighbors overlapping detections; 0 returns every detection. Rectangles are relative
        /// to the roi.
        /// </summary>
        public unsafe Int32Rect[] DetectMultiScale(IntPtr pixels, int stride, int cvType, Int32Rect roi, double scaleFactor, int minNeighbors, int flags, int minWidth, int minHeight, int maxWidth, int maxHeight)
        {
            if (_stages == null)
                throw new InvalidOperationException("No cascade loaded.");
            // A factor of 1 or less would never grow the window, so the scale loop would not end.
            if (scaleFactor <= 1.0)
                throw new ArgumentOutOfRangeException(nameof(scaleFactor));

            // The low three depth bits are dropped and the bits above give channels minus one:
            // CV_8UC1 = 0 gives 1, CV_8UC3 = 16 gives 3, CV_8UC4 = 24 gives 4.
            int channels = (cvType >> 3) + 1;
            int width = roi.Width, height = roi.Height;
            // Zero or negative maximums mean the whole roi.
            if (maxWidth <= 0) maxWidth = width;
            if (maxHeight <= 0) maxHeight = height;

            // Integral images of the gray values and of their squares, one extra row and column.
            var sum = new long[(width + 1) * (height + 1)];
            // Row 0 and column 0 stay zero, so RectSum needs no edge checks.
            var sqsum = new double[(width + 1) * (height + 1)];
            int w1 = width + 1;
            for (int y = 0; y < height; y++)
            {
                byte* row = (byte*)pixels + (long)(roi.Y + y) * stride + roi.X * channels;
                long rowSum = 0;
                double rowSqSum = 0;
                for (int x = 0; x < width; x++, row += channels)
                {
                    // Byte 0 is weighted as blue and byte 2 as red; adding 0.5 before truncation
                    // rounds, so (10, 20, 30) gives 21.85 + 0.5, truncated to 22.
                    int gray = channels == 1 ? row[0] : (int)(0.114 * row[0] + 0.587 * row[1] + 0.299 * row[2] + 0.5);
                    rowSum += gray;
                    rowSqSum += gray * gray;
                    // Each entry is the entry above plus this row's running sum up to x; for the 2
                    // x 2 image 1 2 / 3 4 the bottom-right entry is 3 + 7 = 10.
                    sum[(y + 1) * w1 + x + 1] = sum[y * w1 + x + 1] + rowSum;
                    sqsum[(y + 1) * w1 + x + 1] = sqsum[y * w1 + x + 1] + rowSqSum;
                }
            }

            var hits = new List<Int32Rect>();
            // The loop header has no bound; the break below ends it once the window no longer fits
            // the roi or the maximum.
            for (double scale = 1.0; ; scale *= scaleFactor)
            {
                int winW = (int)Math.Round(_windowWidth * scale);
                int winH = (int)Math.Round(_windowHeight * scale);
                if (winW > width || winH > height || winW > maxWidth || winH > maxHeight)
                    break;
                // A too-small window skips only this scale; the header still multiplies scale, so
                // larger windows are tried.
                if (winW < minWidth || winH < minHeight)
                    continue;

                var scaled = ScaleFeatures(scale);
                // Step is twice the scale up to scale 2 and the scale above it, at least 1: scale
                // 1 steps 2 pixels, 1.5 steps 3, and 3 steps 3.
                int step = Math.Max(1, (int)Math.Round(scale * (scale > 2 ? 1 : 2)));
                // The variance is taken inside the window less a one-pixel (scaled) margin.
                int nx = (int)Math.Round(scale), ny = nx;
                // With a 24-pixel window at scale 1 the margin is 1 and the variance area is 22 x
                // 22.
                int nw = winW - 2 * nx, nh = winH - 2 * ny;
                double normArea = (double)nw * nh;

                for (int y = 0; y + winH <= height; y += step)
                {
                    for (int x = 0; x + winW <= width; x += step)
                    {
                        double s = RectSum(sum, w1, x + nx, y + ny, nw, nh);
                        double sq = RectSum(sqsum, w1, x + nx, y + ny, nw, nh);
                        // This is the area squared times the variance, so norm below is the area
                        // times the standard deviation.
                        double variance = normArea * sq - s * s;
                        // Flat windows (standard deviation too small for the area) are skipped,
                        // as OpenCV does.
                        if (variance <= 0)
                            continue;
                        double norm = Math.Sqrt(variance);
                        // normArea / norm equals one over the standard deviation, so windows with
                        // a standard deviation of 10 or less are skipped.
                        if (normArea / norm >= 0.1)
                            continue;
                        // Hits are in roi coordinates because the integral images start at the roi
                        // corner.
                        if (Passes(sum, w1, x, y, scaled, norm))
                            hits.Add(new Int32Rect(x, y, winW, winH));
                    }
                }
            }

            // Without grouping, one object usually yields several overlapping raw hits.
            return minNeighbors > 0 ? GroupRectangles(hits, minNeighbors, 0.2) : hits.ToArray();
        }

        /// <summary>
        /// Feature rectangles at the given scale. The weights stay as they are: rectangle sums and
        /// the window's standard deviation both grow with the area, so their ratio, which is
        /// compared with the cascade thresholds, does not depend on the scale.
        /// </summary>
        private Feature[] ScaleFeatures(double scale)
        {
            // A fresh array per scale leaves _features unchanged; at scale 1.5 a rectangle 6 wide
            // at x 3 becomes 9 wide at x 4, since Math.Round sends 4.5 to the even 4.
            var scaled = new Feature[_features.Length];
            for (int i = 0; i < _features.Length; i++)
            {
                var f = _features[i];
                var rects = new int[f.Rects.Length];
                for (int k = 0; k < rects.Length; k++)
                    rects[k] = (int)Math.Round(f.Rects[k] * scale);
                scaled[i] = new Feature { Rects = rects, Weights = f.Weights };
            }
            return scaled;
        }

        private static double RectSum(long[] integral, int w1, int x, int y, int w, int h)
        {
            // Four corner lookups give the sum of w x h pixels from (x, y); in the 2 x 2 example
            // the lower-right pixel is 10 - 3 - 4 + 1 = 4.
            return integral[(y + h) * w1 + x + w] - integral[y * w1 + x + w] - integral[(y + h) * w1 + x] + integral[y * w1 + x];
        }

        private static double RectSum(double[] integral, int w1, int x, int y, int w, int h)
        {
            // Same formula over the square sums, kept apart so the gray sums stay exact longs.
            return integral[(y + h) * w1 + x + w] - integral[y * w1 + x + w] - integral[(y + h) * w1 + x] + integral[y * w1 + x];
        }

        private bool Passes(long[] sum, int w1, int x, int y, Feature[] features, double norm)
        {
            // Stages run in order and the first that falls short rejects the window, so a rejected
            // window costs only the stages up to its first failure.
            foreach (var stage in _stages)
            {
                double stageSum = 0;
                foreach (var weak in stage.Classifiers)
                {
                    int node = 0;
                    while (true)
                    {
                        var feature = features[weak.FeatureIndex[node]];
                        double value = 0;
                        for (int r = 0; r < feature.Weights.Length; r++)
                        {
                            int o = 4 * r;
                            value += feature.Weights[r] * RectSum(sum, w1, x + feature.Rects[o], y + feature.Rects[o + 1], feature.Rects[o + 2], feature.Rects[o + 3]);
                        }
                        // The cascade threshold is multiplied by norm, so the feature value is in
                        // effect compared after dividing by the window's area times its standard
                        // deviation.
                        int next = value < weak.Threshold[node] * norm ? weak.Left[node] : weak.Right[node];
                        // For a stump with Left 0 and Right -1, a value below the threshold reads
                        // leaf 0 and any other value reads leaf 1.
                        if (next <= 0)
                        {
                            stageSum += weak.Leaves[-next];
                            break;
                        }
                        node = next;
                    }
                }
                if (stageSum < stage.Threshold)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Clusters similar rectangles, keeps clusters of more than groupThreshold members as
        /// their average, and drops averages lying inside a stronger, larger one.
        /// </summary>
        private static Int32Rect[] GroupRectangles(List<Int32Rect> rects, int groupThreshold, double eps)
        {
            int n = rects.Count;
            var parent = Enumerable.Range(0, n).ToArray();
            // Path halving: each step points a node at its grandparent, keeping later lookups
            // short.
            int Find(int i) { while (parent[i] != i) i = parent[i] = parent[parent[i]]; return i; }
            bool Similar(Int32Rect a, Int32Rect b)
            {
                // Edges may differ by eps times the mean of the smaller width and height; two 40 x
                // 40 rectangles get delta 0.2 * 80 * 0.5 = 8 pixels.
                double delta = eps * (Math.Min(a.Width, b.Width) + Math.Min(a.Height, b.Height)) * 0.5;
                return Math.Abs(a.X - b.X) <= delta && Math.Abs(a.Y - b.Y) <= delta
                    && Math.Abs(a.X + a.Width - b.X - b.Width) <= delta && Math.Abs(a.Y + a.Height - b.Y - b.Height) <= delta;
            }
            // Each similar pair joins their sets, so grouping is transitive: A near B and B near C
            // share a group even when A and C are not similar.
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                    if (Similar(rects[i], rects[j]))
                        parent[Find(i)] = Find(j);

            // A group needs strictly more members than groupThreshold; with minNeighbors 3 that is
            // four or more hits.
            var groups = Enumerable.Range(0, n).GroupBy(Find).Where(g => g.Count() > groupThreshold).ToList();
            var averaged = groups.Select(g => new Int32Rect(
                (int)Math.Round(g.Average(i => rects[i].X)), (int)Math.Round(g.Average(i => rects[i].Y)),
                (int)Math.Round(g.Average(i => rects[i].Width)), (int)Math.Round(g.Average(i => rects[i].Height)))).ToList();
            var counts = groups.Select(g => g.Count()).ToList();

            var result = new List<Int32Rect>();
            for (int i = 0; i < averaged.Count; i++)
            {
                var r1 = averaged[i];
                bool inside = false;
                for (int j = 0; j < averaged.Count && !inside; j++)
                {
                    if (i == j) continue;
                    var r2 = averaged[j];
                    // r2 is widened by eps of its size on each side, 8 pixels for a 40-pixel
                    // rectangle.
                    int dx = (int)Math.Round(r2.Width * eps), dy = (int)Math.Round(r2.Height * eps);
                    // r1 is dropped when it lies inside widened r2 and r2 has more members than
                    // both 3 and r1's count, or r1 has fewer than 3 members.
                    inside = (counts[j] > Math.Max(3, counts[i]) || counts[i] < 3)
                        && r1.X >= r2.X - dx && r1.Y >= r2.Y - dy
                        && r1.X + r1.Width <= r2.X + r2.Width + dx && r1.Y + r1.Height <= r2.Y + r2.Height + dy;
                }
                if (!inside)
                    result.Add(r1);
            }
            return result.ToArray();
        }

        public void Dispose()
        {
            // After this DetectMultiScale throws InvalidOperationException until Init loads a
            // cascade again.
            _stages = null;
            _features = null;
        }
    }
}
