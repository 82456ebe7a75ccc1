/*
 * Builds a lazily loaded, process-wide list of makers from the XML files in an Assets\Lensfun
 * folder under the application directory, and matches a photo's lens and camera strings against
 * it. GetProfile first tries an exact maker-and-model lookup, then falls back to scanning every
 * maker and scoring each name by edit distance. That distance is turned into a 0–1 correlation,
 * and only scores above 0.75 are accepted. Lens candidates must also parse to the same LensInfo.
 * Reading Makers is what triggers loading, so every lookup sees the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    public class LensfunSource
    {
        /// <summary>
        /// The lock guards the one-time fill of the shared instance's list.
        /// </summary>
        static readonly object syncLock = new object();
        static LensfunSource instance = new LensfunSource();
        /// <summary>
        /// Null until InitMakers first runs; afterwards it is never null, even if no files were
        /// found.
        /// </summary>
        List<LensfunMaker> LensfunMakers;

        public static List<LensfunMaker> Makers
        {
            get
            {
                // Returns at once after the first load, so every caller gets the same list object.
                instance.InitMakers();
                return instance.LensfunMakers;
            }
        }

        private void InitMakers()
        {
            lock (syncLock)
            {
                // The null check sits inside the lock so two first callers cannot both build the
                // list.
                if (LensfunMakers != null) return;
                LensfunMakers = new List<LensfunMaker>();

                // A missing folder leaves an empty list, and since the list is no longer null, the
                // folder is not read again.
                string directory = System.IO.Path.Combine(DirectoryHelper.AppDirectory, @"Assets\Lensfun\");
                if (System.IO.Directory.Exists(directory))
                {
                    var files = System.IO.Directory.GetFiles(directory, "*.xml");
                    foreach (var file in files)
                    {
                        string lensMakerName = System.IO.Path.GetFileNameWithoutExtension(file);
                        // Any prefix up to the first '-' is dropped and the first letter is
                        // upper-cased, so "misc-foo.xml" gives the maker name "Foo".
                        int trimpos = lensMakerName.IndexOf('-');
                        if (trimpos != -1)
                        {
                            lensMakerName = lensMakerName.Substring(trimpos + 1);
                        }
                        lensMakerName = lensMakerName[0].ToString().ToUpperInvariant() + lensMakerName.Substring(1);
                        // Files whose derived names are equal are grouped under one maker.
                        LensfunMaker lensMaker = LensfunMakers.FirstOrDefault(m => m.Name == lensMakerName);

                        if (lensMaker == null)
                        {
                            LensfunMakers.Add(new LensfunMaker(lensMakerName, file));
                        }
                        else
                        {
                            lensMaker.FileNames.Add(file);
                        }
                    }
                }
            }
        }

        public LensfunSource()
        {}

        /// <summary>
        /// Lowercases all three strings, then tries equality, then removes the first match of the
        /// maker name from camname and tests whether the rest contains camera. The maker name is
        /// used as a regex pattern, not as literal text.
        /// </summary>
        private static bool CheckCameraName(string camera, string camname, string makername)
        {
            camera = camera.ToLower();
            camname = camname.ToLower();
            makername = makername.ToLower();

            if (camera == camname)
            {
                return true;
            }

            Match m = Regex.Match(camname, makername);
            if (m.Success)
            {
                // Example: camname "acme x100", maker "acme" gives "x100", which matches a camera
                // named "x100".
                camname = camname.Remove(m.Index, makername.Length);
                camname = camname.Trim();
            }

            if (camname.Contains(camera))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Strips the maker name only where it starts either string, and rewrites a spaced "f" into
        /// "f/". For example, "50mm f1.8" becomes "50mm f/1.8". It then tests containment, and
        /// after removing square brackets it tests containment in both directions.
        /// </summary>
        private static bool CheckLensName(string lens, string lensname, string makername)
        {
            lens = lens.ToLower();
            lensname = lensname.ToLower();
            makername = makername.ToLower();

            if (lens == lensname)
            {
                return true;
            }

            Match m = Regex.Match(lens, makername);
            if (m.Success && m.Index == 0)
            {
                lens = lens.Remove(m.Index, makername.Length);
                lens = lens.Trim();
            }

            m = Regex.Match(lensname, makername);
            if (m.Success && m.Index == 0)
            {
                lensname = lensname.Remove(m.Index, makername.Length);
                lensname = lensname.Trim();
            }

            m = Regex.Match(lensname, @"\sf\d*");
            if (m.Success)
            {
                lensname = lensname.Remove(m.Index + 1, 1).Insert(m.Index + 1, "f/");
            }

            if (lens.Contains(lensname))
            {
                return true;
            }

            // Scans backward and removes '[' and ']' characters before the final two-way
            // containment test.
            for (int i = lensname.Length - 1; i > 0; i--)
            {
                if (lensname[i] == '[' || lensname[i] == ']')
                {
                    lensname = lensname.Remove(i, 1);
                    i--;
                }
            }

            return (lens.Contains(lensname) || lensname.Contains(lens));
        }

        /// <summary>
        /// Levenshtein distance with unit cost for insert, delete and substitute; dist[i, j] is the
        /// distance between the first i characters of a and the first j characters of b.
        /// </summary>
        public static int ComputeDistance(string a, string b, bool caseSensitive)
        {
            if (!caseSensitive)
            {
                a = a.ToLower();
                b = b.ToLower();
            }

            int lenA = a.Length;
            int lenB = b.Length;

            int[,] dist = new int[lenA + 1, lenB + 1];

            // Turning a prefix into the empty string, or back, costs one edit per character.
            for (int i = 0; i <= lenA; i++) dist[i, 0] = i;
            for (int j = 0; j <= lenB; j++) dist[0, j] = j;

            for (int i = 1; i <= lenA; i++)
            {
                for (int j = 1; j <= lenB; j++)
                {
                    int val;
                    if (a[i - 1] == b[j - 1])
                        val = 0;
                    else
                        val = 1;

                    // Takes the cheapest of deletion, insertion and substitution; a substitution
                    // is free when the characters are equal. Example: "lens" against "lenz" gives
                    // 1.
                    dist[i, j] = Math.Min(dist[i - 1, j] + 1,
                                          Math.Min(dist[i, j - 1] + 1,
                                                   dist[i - 1, j - 1] + val));
                }
            }

            return dist[lenA, lenB];
        }

        /// <summary>
        /// Scores 0 when the parsed LensInfo values differ. Otherwise the score is 1 minus distance
        /// over the longer length, so "abcd" against "abce" gives 1 - 1/4 = 0.75, which is not
        /// above the 0.75 threshold.
        /// </summary>
        public static double ComputeCorrelationLens(string a, string b, bool caseSensitive)
        {
            if (!CompatibilityLens(a, b))
            {
                return 0;
            }
            var distance = ComputeDistance(a, b, caseSensitive);
            var maxLen = Math.Max(a.Length, b.Length);
            return 1 - (double)distance / maxLen;
        }

        public static bool CompatibilityLens(string a, string b)
        {
            var infoA = LensInfo.ParseFromLensName(a);
            var infoB = LensInfo.ParseFromLensName(b);

            return infoA == infoB;
        }

        /// <summary>
        /// Same normalised score without the LensInfo gate; it is used for cameras.
        /// </summary>
        public static double ComputeCorrelation(string a, string b, bool caseSensitive)
        {
            var distance = ComputeDistance(a, b, caseSensitive);
            var maxLen = Math.Max(a.Length, b.Length);
            return 1 - (double)distance / maxLen;
        }

        /// <summary>
        /// Either out value is null when no candidate qualifies.
        /// </summary>
        public static void GetProfile(string lensMaker, string lensModel, string cameraMaker, string cameraModel,
            LensInfo lensInfo, out LensfunLens lens, out LensfunCamera camera)
        {
            List<LensfunMaker> lensfunMakers = Makers;

            lens = null;
            bool found = false;
            if (lensMaker != null && lensModel != null)
            {
                // The lens lookup compares both maker and model case-insensitively.
                LensfunMaker maker = lensfunMakers.FirstOrDefault(m => m.Name.ToLower() == lensMaker.ToLower());
                lens = maker?.Lenses.FirstOrDefault(l => l.Name.ToLower() == lensModel.ToLower());
                if (lens != null)
                {
                    found = true;
                }
            }

            if (!found)
            {
                // The camera model string is also scored as a lens name, alongside lensModel.
                string lensExact = cameraModel;
                double bestCorr = 0;
                bool exactMatch = false;
                foreach (var m in lensfunMakers)
                {
                    foreach (var l in m.Lenses)
                    {
                        double cr = 0.0;
                        double cr2 = 0.0;

                        bool exact = false;
                        if (lensInfo.IsValid)
                        {
                            exact = LensInfo.ParseFromLensName(l.Name) == lensInfo;
                        }

                        if (lensExact != null)
                        {
                            cr = ComputeCorrelationLens(l.Name, lensExact, false);
                        }

                        if (lensModel != null)
                        {
                            cr2 = ComputeCorrelationLens(l.Name, lensModel, false);
                        }

                        // The better of the two scores is kept.
                        cr = cr > cr2 ? cr : cr2;

                        // A score must be strictly above both 0.75 and the best so far, so on ties
                        // the earlier lens wins.
                        if (cr > bestCorr && cr > 0.75)
                        {
                            lens = l;
                            bestCorr = cr;
                        }
                        else
                        {
                            // When no score has qualified, the first lens whose parsed LensInfo
                            // equals lensInfo is taken with a placeholder score of 0.75. A second
                            // such lens resets the result to null and 0, so two exact-info
                            // candidates give no lens unless a later score exceeds 0.75.
                            if (exact && (bestCorr == 0 || (exactMatch && bestCorr == 0.75)))
                            {
                                if (!exactMatch)
                                {
                                    bestCorr = 0.75;
                                    lens = l;
                                    exactMatch = true;
                                }
                                else
                                {
                                    bestCorr = 0;
                                    lens = null;
                                }
                            }
                        }

                        // A perfect score of 1 ends both loops early.
                        if (bestCorr == 1)
                        {
                            break;
                        }
                    }

                    if (bestCorr == 1) break;
                }
            }

            camera = null;
            found = false;
            if (cameraMaker != null && cameraModel != null)
            {
                // Unlike the lens lookup, the camera maker must match with exact case; the model
                // is then checked with CheckCameraName.
                LensfunMaker maker = lensfunMakers.FirstOrDefault(m => m.Name == cameraMaker);
                camera = maker?.Cameras.FirstOrDefault(c => CheckCameraName(c.Name, cameraModel, maker.Name));
                if (camera != null)
                {
                    found = true;
                }
            }

            // The fallback has no LensInfo rule; with a null cameraModel every score is 0 and
            // camera stays null.
            if (!found)
            {
                double bestCorr = 0;
                foreach (var m in lensfunMakers)
                {
                    foreach (var c in m.Cameras)
                    {
                        double cr = 0.0;

                        if (cameraModel != null)
                        {
                            cr = ComputeCorrelation(c.Name, cameraModel, false);
                        }

                        if (cr > bestCorr && cr > 0.75)
                        {
                            bestCorr = cr;
                            camera = c;
                        }

                        if (bestCorr == 1)
                        {
                            break;
                        }
                    }

                    if (bestCorr == 1) break;
                }
            }
        }
    }
}
