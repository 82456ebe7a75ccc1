/*
 * Keeps one process-wide list of ColorProfile entries. The list is seeded with four built-in RGB
 * spaces, then filled from .icc and .icm files in the colour-profiles directory that describe RGB
 * display devices. Every lookup goes through Profiles, which runs Initialize once. The list is
 * searched by name, by ColorContext reference, by bytes or by description, and
 * GetICCProfile(ColorContext) appends profiles it has not seen before. GetColorContext turns an
 * ICCProfile into a file-backed ColorContext. EqualBytesLongUnrolled is the byte comparison used
 * here and by ColorProfile.Equals.
 */
using Telranix.SolneVo.Core;
using System;
using System.Collections.Generic;
using System.Colorimetry;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging
{
	public sealed class ColorProfileSource
	{
		private static readonly object SyncRoot = new object();

		private static ColorProfileSource instance = new ColorProfileSource();

		private static string colorDirectory = null;

		private List<ColorProfile> profiles = new List<ColorProfile>();

		/// <summary>
		/// The built-ins carry embedded bytes. Three of them are flagged IsKnown and appear in
		/// KnownICCProfiles; ColorMatch does not.
		/// </summary>
		private static readonly ColorProfile sRGBColorProfile = new ColorProfile
		{
			Name = "sRGB IEC61966-2.1",
			ProfileBytes = dng_space_sRGB.Instance.ICCProfileBytes,
			IsKnown = true
		};

		private static readonly ColorProfile AdobeRGBColorProfile = new ColorProfile
		{
			Name = "Adobe RGB (1998)",
			ProfileBytes = dng_space_AdobeRGB.Instance.ICCProfileBytes,
			IsKnown = true
		};

		private static readonly ColorProfile ProPhotoColorProfile = new ColorProfile
		{
			Name = "ProPhoto RGB",
			ProfileBytes = dng_space_ProPhoto.Instance.ICCProfileBytes,
			IsKnown = true
		};

		private static readonly ColorProfile ColorMatchRGBColorProfile = new ColorProfile
		{
			Name = "ColorMatch RGB",
			ProfileBytes = dng_space_ColorMatch.Instance.ICCProfileBytes
		};

		/// <summary>
		/// Compares 128-byte blocks as sixteen 8-byte words, then the leftover bytes one at a time.
		/// For 300 bytes, tailLength = 300 % 128 = 44: two blocks cover bytes 0 to 255, and the
		/// tail loop checks bytes 299 down to 256. The same array reference returns true without
		/// reading it.
		/// </summary>
		public static bool EqualBytesLongUnrolled(byte[] data1, byte[] data2)
		{
			if (data1 == data2)
			{
				return true;
			}
			if (data1.Length != data2.Length)
			{
				return false;
			}
			unsafe
			{
				fixed (byte* pinned1 = data1)
				{
					fixed (byte* pinned2 = data2)
					{
						byte* start1 = pinned1;
						byte* start2 = pinned2;
						int length = data1.Length;
						int tailLength = length % 128;
						long* longs1 = (long*)start1;
						long* longs2 = (long*)start2;
						// unrolledEnd points just past the last whole block, so the word reads
						// never reach the tail.
						for (long* unrolledEnd = (long*)(start1 + length - tailLength); (ulong)longs1 < (ulong)unrolledEnd; longs1 += 16L, longs2 += 16L)
						{
							if (*longs1 != *longs2 || longs1[1L] != longs2[1L] || longs1[2L] != longs2[2L] || longs1[3L] != longs2[3L] || longs1[4L] != longs2[4L] || longs1[5L] != longs2[5L] || longs1[6L] != longs2[6L] || longs1[7L] != longs2[7L] || longs1[8L] != longs2[8L] || longs1[9L] != longs2[9L] || longs1[10L] != longs2[10L] || longs1[11L] != longs2[11L] || longs1[12L] != longs2[12L] || longs1[13L] != longs2[13L] || longs1[14L] != longs2[14L] || longs1[15L] != longs2[15L])
							{
								return false;
							}
						}
						// Indexes back from the end of the array, so it covers exactly the
						// tailLength bytes past the unrolled part.
						for (int i = 0; i < tailLength; i++)
						{
							if (pinned1[length - 1 - i] != pinned2[length - 1 - i])
							{
								return false;
							}
						}
						return true;
					}
				}
			}
		}

		public static string ColorDirectory
		{
			get
			{
				// Resolved on first read and cached for the life of the process.
				if (colorDirectory == null)
				{
					colorDirectory = DirectoryHelper.ColorProfilesDirectory;
				}
				return colorDirectory;
			}
		}

		public static List<ColorProfile> Profiles
		{
			get
			{
				instance.Initialize();
				return instance.profiles;
			}
		}

		/// <summary>
		/// Each call builds a new list, and reading ICCProfile may parse entries lazily.
		/// </summary>
		public static List<ICCProfile> KnownICCProfiles => (from p in Profiles
			where p.IsKnown
			select p.ICCProfile).ToList();

		public static List<ICCProfile> ICCProfiles => Profiles.Select((ColorProfile p) => p.ICCProfile).ToList();

		public static List<string> Names => Profiles.Select((ColorProfile p) => p.Name).ToList();

		public static ColorProfile sRGB => sRGBColorProfile;

		public static ColorProfile AdobeRGB => AdobeRGBColorProfile;

		public static ColorProfile ProPhoto => ProPhotoColorProfile;

		public static ColorProfile ColorMatch => ColorMatchRGBColorProfile;

		public static ICCProfile GetICCProfile(string name, bool useSRGBIfNull = false)
		{
			// Matches on Name, which may derive and cache names for entries loaded without one. An
			// unmatched name gives sRGB only when asked for, and null otherwise.
			ColorProfile colorProfile = Profiles.FirstOrDefault((ColorProfile p) => p.Name == name);
			if (colorProfile == null && useSRGBIfNull)
			{
				return sRGB.ICCProfile;
			}
			return colorProfile?.ICCProfile;
		}

		/// <summary>
		/// Unlike the string overload, this one falls back to sRGB by default. The lookup order is:
		/// the same context reference (through the field, so nothing is created), then equal bytes,
		/// then a raw name field equal to the description, and finally a new entry.
		/// </summary>
		public static ICCProfile GetICCProfile(ColorContext cc, bool useSRGBIfNull = true)
		{
			if (cc == null)
			{
				if (!useSRGBIfNull)
				{
					return null;
				}
				return sRGB.ICCProfile;
			}
			ColorProfile colorProfile = Profiles.FirstOrDefault((ColorProfile p) => p.colorContext == cc);
			if (colorProfile == null)
			{
				byte[] profileBytes = cc.GetProfileBytes();
				colorProfile = Profiles.FirstOrDefault((ColorProfile p) => EqualBytesLongUnrolled(p.ProfileBytes, profileBytes));
				if (colorProfile == null)
				{
					ICCProfile iCCProfile = new ICCProfile(profileBytes);
					colorProfile = Profiles.FirstOrDefault((ColorProfile p) => p.name == iCCProfile.Description);
					if (colorProfile == null)
					{
						// The new entry joins the shared list, so later lookups with the same
						// context or bytes return it.
						List<ColorProfile> list = Profiles;
						ColorProfile item = new ColorProfile
						{
							ColorContext = cc,
							ProfileBytes = profileBytes,
							ICCProfile = iCCProfile,
							Name = iCCProfile.Description
						};
						colorProfile = item;
						list.Add(item);
					}
				}
			}
			return colorProfile.ICCProfile;
		}

		public static ColorContext GetColorContext(string name, bool useSRGBIfNull = false)
		{
			instance.Initialize();
			ColorContext colorContext = GetColorContext(GetICCProfile(name));
			if (colorContext == null && useSRGBIfNull)
			{
				// sRGB's ColorContext may write its embedded bytes to the profiles directory.
				colorContext = sRGB.ColorContext;
			}
			return colorContext;
		}

		public static ColorContext GetColorContext(ICCProfile icc)
		{
			if (icc == null)
			{
				return null;
			}
			// An existing file is reused. Otherwise the file name is the description with spaces
			// removed and invalid file-name characters replaced by '_', for example "Adobe RGB
			// (1998)" becomes "AdobeRGB(1998).icc". An existing file at that path is not
			// overwritten. Storing the path on icc lets later calls take the first branch.
			if (icc.FileName != null && File.Exists(icc.FileName))
			{
				return new ColorContext(new Uri(icc.FileName));
			}
			if (icc.ProfileBytes != null)
			{
				string directory = DirectoryHelper.ColorProfilesDirectory;
				string path = icc.Description.Replace(" ", "") + ".icc";
				foreach (char c in Path.GetInvalidFileNameChars())
				{
					path = path.Replace(c, '_');
				}
				path = Path.Combine(directory, path);
				if (!File.Exists(path))
				{
					File.WriteAllBytes(path, icc.ProfileBytes);
				}
				icc.FileName = path;
				return new ColorContext(new Uri(icc.FileName));
			}
			return null;
		}

		private void Initialize()
		{
			// The whole body runs under the lock. Because the built-ins are added first, the
			// non-empty check makes this run once. If the directory is missing, only the four
			// built-ins are listed.
			lock (SyncRoot)
			{
				if (profiles.Count != 0)
				{
					return;
				}
			profiles.Add(sRGB);
			profiles.Add(AdobeRGB);
			profiles.Add(ProPhoto);
			profiles.Add(ColorMatch);
			if (string.IsNullOrEmpty(ColorDirectory) || !Directory.Exists(ColorDirectory))
			{
				return;
			}
			// Accepts any path ending in .icc or .icm, in any letter case.
			Regex regex = new Regex("([^\\s]+(\\.(?i)(icc|icm))$)");
			string[] files = Directory.GetFiles(ColorDirectory);
			foreach (string file in files)
			{
				if (!regex.IsMatch(file))
				{
					continue;
				}
				// Files that cannot be read or parsed are skipped silently.
				try
				{
				byte[] bytes = File.ReadAllBytes(file);
				// Skips files whose bytes equal an entry already listed, built-ins included. This
				// reads ProfileBytes on every entry.
				if (profiles.Any((ColorProfile p) => EqualBytesLongUnrolled(p.ProfileBytes, bytes)))
				{
					continue;
				}
				bool flag = false;
				// The same header test as ColorProfile.Name is used. One branch filters on the
				// parsed DeviceClass and ColorSpace. The other reads the header words at offsets
				// 12 and 16 directly and adds an entry with no name, which Name derives later.
				if (bytes.Length > 40 && BitConverterBE.ToUInt32(bytes, 36) != 1633907568)
				{
					flag = true;
				}
				if (flag)
				{
					ICCProfile iccProfile = new ICCProfile(file);
					if (iccProfile.DeviceClass == DeviceClassEnum.DisplayDevice && iccProfile.ColorSpace == ColorSpaceSignature.rgbData)
					{
						profiles.Add(new ColorProfile
						{
							Name = iccProfile.Description,
							ICCProfile = iccProfile,
							ProfileBytes = bytes,
							FileName = file
						});
					}
				}
				else if (BitConverterBE.ToUInt32(bytes, 12) == (uint)DeviceClassEnum.DisplayDevice && BitConverterBE.ToUInt32(bytes, 16) == (uint)ColorSpaceSignature.rgbData)
				{
					profiles.Add(new ColorProfile
					{
						ProfileBytes = bytes,
						FileName = file
					});
				}
				}
				catch (Exception)
				{
				}
			}
			}
		}
	}
}
