using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// A lens groups every profile file whose parsed name matches; the set from the constructor's
    /// file is always first and is what LensID, LensPrettyName and LensInfo read.
    /// </summary>
    public class Lens
    {
        /// <summary>
        /// Constructor, first profile is automatically created
        /// </summary>
        /// <param name="name">Lens name</param>
        /// <param name="file">Lens file with full path</param>
        public Lens(string name, string file)
        {
            // The list must exist before the first set is added, and LensMake later appends merged
            // sets to it.
            _profileSets = new List<LensProfileSet>();

            // Create first profile set, set will be automatically created
            ProfileSets.Add(new LensProfileSet(Path.GetFileNameWithoutExtension(file), file));

            _name = name;
        }

        /// <summary>
        /// List of profile sets
        /// </summary>
        public List<LensProfileSet> ProfileSets { get => _profileSets; }
        private readonly List<LensProfileSet> _profileSets;

        /// <summary>
        /// Lens name
        /// </summary>
        public string Name { get => _name; }
        private readonly string _name;

        /// <summary>
        /// Parsed once from Name and cached; when parsing fails the default LensInfo is cached, so
        /// a failed parse is never retried.
        /// </summary>
        public LensInfo LensInfoFromName
        {
            get
            {
                // The nullable field marks "not yet parsed", which keeps a default result apart
                // from an unread one.
                if (_lensInfofromName == null)
                {
                    LensInfo li;
                    if (Imaging.LensInfo.TryParseFromLensName2(Name, out li))
                        _lensInfofromName = li;
                    else
                        _lensInfofromName = default(LensInfo);
                }

                return _lensInfofromName.Value;
            }
        }

        private LensInfo? _lensInfofromName = null;

        /// <summary>
        /// Get first profile and lens info from first set
        /// </summary>
        /// <remarks>
        /// Valid only for Lens with no multiple profiles otherwise use GetProfileSet
        /// </remarks>
        private void GetLensInfo()
        {
            // _lensPrettyName doubles as the "already loaded" flag, which is why a null result is
            // turned into an empty string below; otherwise every getter would query the profile
            // set again.
            if (_lensPrettyName == null)
            {
                string description;
                // Only ProfileSets[0] is read; the description is fetched and thrown away.
                ProfileSets[0].Lensfun_GetLensInfo(out _lensId, out _lensInfo, out description, out _lensPrettyName);
                if (_lensPrettyName == null)
                {
                    _lensPrettyName = string.Empty;
                }
            }
        }

        /// <summary>
        /// Lens ID from the first profile set
        /// </summary>
        public ulong LensID
        {
            get
            {
                // Loads lazily on first access; the ID stays 0 until then.
                GetLensInfo();
                return _lensId;
            }
        }

        /// <summary>
        /// Get display name for lens (for main model)
        /// </summary>
        public string LensPrettyName
        {
            get
            {
                GetLensInfo();
                return _lensPrettyName;
            }
        }

        public LensInfo LensInfo
        {
            get
            {
                GetLensInfo();
                return _lensInfo;
            }
        }

        private ulong _lensId;
        private LensInfo _lensInfo;
        private string _lensPrettyName;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A lens maker backed by one directory; its lenses are scanned from disk on first access and
    /// cached for the life of the object.
    /// </summary>
    public class LensMake
    {
        /// <summary>
        /// Guards the one-time scan so that concurrent readers never see a half-built list.
        /// </summary>
        private readonly object _syncRoot = new object();

        public List<Lens> Lenses
        {
            get
            {
                RefreshList();
                return _lenses;
            }
        }
        private List<Lens> _lenses;

        /// <summary>
        /// Runs once; after the first call the list is kept even if files change on disk.
        /// </summary>
        private void RefreshList()
        {
            lock (_syncRoot)
            {
                // Checked under the lock so that only one thread builds the list.
                if (_lenses != null)
                    return;

                _lenses = new List<Lens>();

                if (Directory.Exists(RootDirectory))
                {
                    // Searches subfolders as well, so profiles nested below the make folder are
                    // found.
                    foreach (string file in Directory.GetFiles(RootDirectory, "*.lcp", SearchOption.AllDirectories))
                    {
                        var name = Path.GetFileNameWithoutExtension(file);
                        // The lens name is the text between the first '(' and the last ')', e.g.
                        // "Make (Lens 50mm) v2" gives "Lens 50mm"; without both brackets the whole
                        // file name is kept.
                        var index0 = name.IndexOf('(');
                        var index1 = name.LastIndexOf(')');

                        // A ')' before the '(' would give a negative length, so the whole name is kept.
                        if (index0 != -1 && index1 != -1 && index1 > index0)
                            name = name.Substring(index0 + 1, index1 - index0 - 1);

                        var lens = new Lens(name, file);

                        // Files that parse to the same name are merged into one Lens, so a single
                        // entry can hold several profile sets in scan order.
                        var existingLens = _lenses.FirstOrDefault(l => l.Name == name);
                        if (existingLens == null)
                            _lenses.Add(lens);
                        else
                            // Merge
                            existingLens.ProfileSets.AddRange(lens.ProfileSets);

                    }
                }

                // Sorted by name with culture-sensitive comparison, after all files are merged.
                _lenses.Sort((a, b) => a.Name.CompareTo(b.Name));
            }
        }

        /// <summary>
        /// Constructor for manual construction of LensMake
        /// </summary>
        /// <param name="name">Make name</param>
        /// <param name="rootDir">Root directory</param>
        public LensMake(string name, string rootDir)
        {
            _name = name;
            _rootDir = rootDir;
        }

        public string Name { get => _name; }
        private readonly string _name;

        public string RootDirectory { get => _rootDir; }
        private readonly string _rootDir;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Process-wide list of lens makes, built once from the first profile location that yields any
    /// make folder.
    /// </summary>
    public class LensProfileSource
    {
        public static List<LensMake> Makes
        {
            get
            {
                _instance.RefreshList();
                return _instance._makes;
            }
        }
        private static LensProfileSource _instance = new LensProfileSource();
        private List<LensMake> _makes;
        private static readonly object _sync = new object();


        /// <summary>
        /// Refresh list of lensmake
        /// Should be call after any changes to the Lens Profile repository
        /// </summary>
        void RefreshList()
        {
            lock (_sync)
            {
                // Built once per process; later calls return the cached list even after the
                // repository changes.
                if (_makes != null)
                    return;

                _makes = new List<LensMake>();

                // Check every possbile profile location
                string[] directories = new string[] {
                    @"C:\ProgramData\Adobe\CameraRaw\LensProfiles\1.0",
                    @"C:\Program Files\Adobe\Adobe Lightroom Classic\Resources\LensProfiles\1.0",
                    @"C:\Program Files\Adobe\Adobe Lightroom CC\Resources\LensProfiles\1.0"
                    };

                foreach (string directory in directories)
                {
                    // The locations are tried in order, and any that is missing is skipped.
                    if (Directory.Exists(directory))
                    {
                        // Each directory should be a lens make
                        foreach (string dir in Directory.GetDirectories(directory))
                        {
                            var name = Path.GetFileName(dir);
                            _makes.Add(new LensMake(name, dir));
                        }

                        // Sorting
                        if (_makes.Count > 0)
                        {
                            _makes.Sort((a, b) => a.Name.CompareTo(b.Name));
                            // Stops at the first location with at least one make folder, so the
                            // later locations are never merged in.
                            break;
                        }
                    }
                }
            }
        }

    }
}
