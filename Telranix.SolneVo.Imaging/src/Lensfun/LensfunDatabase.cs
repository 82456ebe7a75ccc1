namespace Telranix.SolneVo.Imaging.Lensfun
{
    using System.Xml.Linq;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;
    using System.IO;
    using System;
    using System.Globalization;

    /// <summary>
    /// Provides a class to access LensFun database.
    /// </summary>
    /// <remarks>
    /// See <see href="https://lensfun.github.io/"/> for more information on LensFun database.
    /// </remarks>
    public class LensfunDatabase
    {
        /// <summary>
        /// Shared static lists; Init appends without clearing, so calling it twice duplicates every
        /// entry.
        /// </summary>
        private static List<Lens> lenses = new();
        private static List<Camera> cameras = new();
        private static List<Maker> makers = new();

        /// <summary>
        /// Get lenses list.
        /// </summary>
        public static List<Lens> Lenses { get { return lenses; } }

        /// <summary>
        /// Get cameras list.
        /// </summary>
        public static List<Camera> Cameras { get { return cameras; } }

        /// <summary>
        /// Get makers list.
        /// </summary>
        public static List<Maker> Makers { get { return makers; } }

        /// <summary>
        /// Open the meta informations database.
        /// </summary>
        /// <param name="lensfunDirectory">The LensFun directory containing XML files describing camera lenses.</param>
        public static void Init(string lensfunDirectory)
        {
            Stopwatch sw = new();
            sw.Start();

            if (Directory.Exists(lensfunDirectory))
            {
                // A malformed XML file throws from Load and aborts Init, since Load is outside the
                // try blocks.
                foreach (string file in Directory.GetFiles(lensfunDirectory, "*.xml"))
                {
                    XDocument doc = XDocument.Load(file);
                    try
                    {
                        // If any lens in a file fails to parse, the ToList throws and none of that
                        // file's lenses are added.
                        List<Lens> l = doc.Descendants("lens").Select(l => new Lens(l)).ToList();
                        lenses.AddRange(l);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // The query is lazy and is run by AddRange; a camera missing maker, model,
                        // mount or cropfactor throws partway through, and cameras already
                        // enumerated from that file may already be added.
                        IEnumerable<Camera> d = doc.Descendants("camera").Select(camera => new Camera()
                        {
                            Maker = camera.Element("maker").Value,
                            Model = camera.Element("model").Value,
                            Mount = camera.Element("mount").Value,
                            CropFactor = double.Parse(camera.Element("cropfactor").Value, CultureInfo.InvariantCulture)
                        });
                        cameras.AddRange(d);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Fill maker list from lense maker and cameras
                foreach (string maker in lenses.Select(l => l.Maker).Distinct().ToList())
                {
                    // Makers come only from lens makers, so a camera whose maker has no lens gets
                    // no Maker entry.
                    makers.Add(new Maker()
                    {
                        Name = maker,
                        Lenses = lenses.Where(l => l.Maker == maker).ToList(),
                        Cameras = cameras.Where(c => c.Maker == maker).ToList()
                    });
                }
            }

            sw.Stop();
        }
    }
}
