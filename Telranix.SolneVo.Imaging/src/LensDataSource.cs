/*
 * Builds one shared list of lens groups, sorted by name, the first time Groups is read. Each group
 * is named after a subfolder found under a fixed list of profile folders, and a name found in
 * several folders appears only once. XML files in LensfunFolder are also loaded during the same
 * pass.
 */
using Telranix.SolneVo.Core.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The Lensfun XML data source
    /// </summary>
    /// <remarks>
    /// More information on http://lensfun.sourceforge.net 
    /// </remarks>
    public class LensDataSource
    {
        /// <summary>
        /// The folders are scanned in this order. A folder that does not exist is skipped without
        /// error.
        /// </summary>
        static readonly string[] _FoldersOfInterest = new string[] { @"C:\ProgramData\Adobe\CameraRaw\LensProfiles\1.0", @"C:\Program Files\Adobe\Adobe Lightroom Classic\Resources\LensProfiles\1.0", @"C:\Program Files\Adobe\Adobe Lightroom CC\Resources\LensProfiles\1.0" };
        public static readonly string LensfunFolder = "";

        /// <summary>
        /// This static lock serialises the one-time load, so concurrent first readers do not build
        /// the list twice.
        /// </summary>
        static object _lock = new object();

        static LensDataSource _Source = new LensDataSource();
        List<LensGroup> _LensGroups;
        /// <summary>
        /// Every read goes through Load. After the first read it returns the same list instance, so
        /// all callers share it and see each other's changes.
        /// </summary>
        public static List<LensGroup> Groups { get { _Source.Load(); return _Source._LensGroups; } }

        void Load()
        {
            lock (_lock)
            {
                // A list that already exists means the scan has run, and the load does no further
                // work.
                if (_LensGroups != null)
                {
                    return;
                }
                _LensGroups = new List<LensGroup>();

                foreach (var folder in _FoldersOfInterest)
                {
                    if (!Directory.Exists(folder))
                    {
                        continue;
                    }

                    foreach (var sub in Directory.GetDirectories(folder))
                    {
                        var name = Path.GetFileName(sub);
                        // The check is an exact, case-sensitive name comparison over the groups
                        // added so far.
                        if (!_LensGroups.Any(g => g.Name == name))
                        {
                            _LensGroups.Add(new LensGroup(name));
                        }
                    }

                }
                if (Directory.Exists(LensfunFolder))
                {
                    foreach (var file in Directory.GetFiles(LensfunFolder, "*.xml"))
                    {
                        var doc = new XmlDocument();
                        // Clearing the resolver keeps Load from fetching external DTDs or entities
                        // that a file refers to.
                        doc.XmlResolver = null;
                        doc.Load(file);
                    }
                }


                if (_LensGroups.Count > 0)
                {
                    // String.CompareTo orders the names using the current culture's rules.
                    _LensGroups.Sort((a, b) =>
                    {
                        return a.Name.CompareTo(b.Name);
                    });

                }
            }
        }
    }
}
