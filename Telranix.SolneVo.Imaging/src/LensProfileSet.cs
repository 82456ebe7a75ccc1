/*
 * Loads lens-correction profiles from an RDF/XML file on first access to Profiles, guarded by a
 * lock, and fills each LensProfile by reflection, matching stCamera attribute or element names to
 * property names. Loaded profiles are sorted so that focal length, then aperture, then focus
 * distance are ascending, and the bracketing methods rely on that order. TryGetLensProfile places
 * a requested focal length, aperture and focus distance between neighbouring profile values and
 * blends up to eight corner profiles with trilinear weights. The two camera-profile helpers report
 * lens identity from the loaded list when there is one, and otherwise read the file directly.
 */
namespace Telranix.SolneVo.Imaging;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

public class LensProfileSet
{
	/// <summary>
	/// Serialises loading and reads of _profiles across LoadProfileLibrary and the two
	/// camera-profile helpers.
	/// </summary>
	private readonly object _mutex = new();

	/// <summary>
	/// Stays null until a load finds the file. The camera-profile helpers read this field directly
	/// and never trigger a load, so while it is null they fall back to the file.
	/// </summary>
	internal List<LensProfile> _profiles;

	/// <summary>
	/// Each get runs LoadProfileLibrary, which loads only once. If the file does not exist the
	/// result is null, and the next get tries again.
	/// </summary>
	public List<LensProfile> Profiles
	{
		get
		{
			LoadProfileLibrary();
			return _profiles;
		}
	}

	private readonly string name;
    private readonly string filename;

    public LensProfileSet(string name, string fileName)
	{
		this.name = name;
		this.filename = fileName;
	}

	public string Name { get { return name; } }
	public string FileName { get { return filename; } }

	public override string ToString()
	{
		return Name;
	}

	/// <summary>
	/// Lens identity as the first profile of the set gives it; all values are empty when the set
	/// holds no profile.
	/// </summary>
	public void Lensfun_GetLensInfo(out ulong lensId, out LensInfo lensInfo, out string description, out string prettyName)
	{
		// Reading Profiles here triggers the lazy load, and the null-conditional covers the
		// missing-file case where the list stays null.
		LensProfile profile = Profiles?.Count > 0 ? Profiles[0] : null;
		lensId = profile?.LensID ?? 0;
		lensInfo = profile?.LensInfo ?? default(LensInfo);
		description = profile?.Lens;
		prettyName = profile?.LensPrettyName;
	}

	/// <summary>
	/// Copies only attributes with the stCamera prefix and uses each local name to find a
	/// same-named public property on T. A value that fails to parse leaves the property unchanged,
	/// property types outside the handled list are ignored, and a LensInfo.Parse exception is
	/// swallowed.
	/// </summary>
	private void Fill<T>(T parent, XmlAttributeCollection attrCollection)
	{
		foreach (XmlAttribute att in attrCollection)
		{
			if (att.Prefix != "stCamera") continue;
			System.Reflection.PropertyInfo p = typeof(T).GetProperty(att.LocalName);
			if (null != p)
			{
				if (p.PropertyType == typeof(System.String))
				{
					p.SetValue(parent, att.Value);
				}
				else if (p.PropertyType == typeof(int) || p.PropertyType == typeof(int?))
				{
					int value;
					if (int.TryParse(att.Value, out value))
					{
						p.SetValue(parent, value);
					}
				}
				else if (p.PropertyType == typeof(ulong))
				{
					ulong value;
					// Spaces are removed first, so an attribute such as "1 234" parses as 1234.
					if (ulong.TryParse(att.Value.Replace(" ", ""), out value))
					{
						p.SetValue(parent, value);
					}
				}
				else if (p.PropertyType == typeof(LensInfo))
				{
					try
					{
						var value = LensInfo.Parse(att.Value);
						p.SetValue(parent, value);
					}
					catch
					{
					}
				}
				else if (p.PropertyType == typeof(bool) || p.PropertyType == typeof(bool?))
				{
					bool value;
					if (bool.TryParse(att.Value, out value))
					{
						p.SetValue(parent, value);
					}
				}
				else if (p.PropertyType == typeof(double) || p.PropertyType == typeof(double?))
				{
					double value;
					// Doubles use the invariant culture, so a decimal point parses the same on
					// every machine; ints and bools use the TryParse defaults.
					if (double.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					{
						p.SetValue(parent, value);
					}
				}
			}
		}
	}

	/// <summary>
	/// A lone rdf:Description node is the attribute-style layout, so both its attributes and its
	/// children are read into the same parent. Otherwise each node whose local name matches a
	/// property is read as an element-style value, with no prefix check.
	/// </summary>
	private void Fill<T>(T parent, XmlNodeList nodeList)
	{
		if (nodeList.Count == 1 && nodeList[0].Name == "rdf:Description")
		{
			Fill(parent, nodeList[0].Attributes);
			Fill(parent, nodeList[0].ChildNodes);
		}
		else
		{
			foreach (XmlNode node in nodeList)
			{
				System.Reflection.PropertyInfo p = typeof(T).GetProperty(node.LocalName);
				if (null != p)
				{
					// Each nested model element gets a fresh object, filled recursively from its
					// own attributes and children, then assigned whole to the parent property.
					if (node.LocalName == "PerspectiveModel")
					{
						PerspectiveModel child = new PerspectiveModel();
						Fill(child, node.Attributes);
						Fill(child, node.ChildNodes);
						p.SetValue(parent, child);
					}
					else if (node.LocalName == "FisheyeModel")
					{
						FisheyeModel child = new FisheyeModel();
						Fill(child, node.Attributes);
						Fill(child, node.ChildNodes);
						p.SetValue(parent, child);
					}
					else if (node.LocalName == "VignetteModel")
					{
						VignetteModel child = new VignetteModel();
						Fill(child, node.Attributes);
						Fill(child, node.ChildNodes);
						p.SetValue(parent, child);
					}
					else if (node.LocalName == "ChromaticGreenModel")
					{
						ChromaticGreenModel child = new ChromaticGreenModel();
						Fill(child, node.Attributes);
						Fill(child, node.ChildNodes);
						p.SetValue(parent, child);
					}
					else if (node.LocalName == "ChromaticRedGreenModel")
					{
						ChromaticRedGreenModel child = new ChromaticRedGreenModel();
						Fill(child, node.Attributes);
						Fill(child, node.ChildNodes);
						p.SetValue(parent, child);
					}
					else if (node.LocalName == "ChromaticBlueGreenModel")
					{
						ChromaticBlueGreenModel child = new ChromaticBlueGreenModel();
						Fill(child, node.Attributes);
						Fill(child, node.ChildNodes);
						p.SetValue(parent, child);
					}
					else if (node.LocalName == "VignetteModelPiecewiseParam")
					{
						var points = new List<System.Windows.Point>();
						// The points sit one level down, under the node's first child. Each item's
						// text goes to System.Windows.Point.Parse, and a parse error is not caught
						// here.
						foreach (XmlNode point in node.FirstChild.ChildNodes)
						{
							points.Add(System.Windows.Point.Parse(point.InnerText));
						}
						p.SetValue(parent, points);
					}
					else if (p.PropertyType == typeof(System.String))
					{
						p.SetValue(parent, node.InnerText);
					}
					else if (p.PropertyType == typeof(ulong))
					{
						ulong value;
						if (ulong.TryParse(node.InnerText.Replace(" ", ""), out value))
						{
							p.SetValue(parent, value);
						}
					}
					else if (p.PropertyType == typeof(LensInfo))
					{
						try
						{
							var value = LensInfo.Parse(node.InnerText);
							p.SetValue(parent, value);
						}
						catch
						{
						}
					}
					else if (p.PropertyType == typeof(int) || p.PropertyType == typeof(int?))
					{
						int value;
						if (int.TryParse(node.InnerText, out value))
						{
							p.SetValue(parent, value);
						}
					}
					else if (p.PropertyType == typeof(bool) || p.PropertyType == typeof(bool?))
					{
						bool value;
						if (bool.TryParse(node.InnerText, out value))
						{
							p.SetValue(parent, value);
						}
					}
					else if (p.PropertyType == typeof(double) || p.PropertyType == typeof(double?))
					{
						double value;
						if (double.TryParse(node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
						{
							p.SetValue(parent, value);
						}
					}
				}
			}
		}
	}

	private void LoadProfileLibrary()
	{
		lock (_mutex)
		{
			// Once a list is stored this returns at once, so the file is read only once per
			// successful load.
			if (_profiles != null) return;

			List<LensProfile> list = new();

			// With no file, _profiles stays null and MinFocal and MaxFocal keep their previous
			// values.
			if (File.Exists(FileName))
			{
				XmlDocument xdoc = new();
				xdoc.Load(FileName);
				// Takes the first photoshop:CameraProfiles element and treats every child of its
				// first child as one profile item.
				var descriptions = xdoc.GetElementsByTagName("photoshop:CameraProfiles")[0].FirstChild.ChildNodes;
				foreach (XmlNode description in descriptions)
				{
					// When an item's first child is a Description, the values are on that child;
					// otherwise the item's own children carry them.
					if (description.FirstChild.LocalName == "Description")
					{
						LensProfile profile = new();
						Fill(profile, description.FirstChild.Attributes);
						Fill(profile, description.FirstChild.ChildNodes);
						list.Add(profile);
					}
					else
					{
						LensProfile profile = new();
						Fill(profile, description.ChildNodes);
						list.Add(profile);
					}
				}
				// Each OrderBy re-sorts the whole sequence stably, so the last key becomes the
				// primary one. The result is ordered by focal length, then aperture, then focus
				// distance, then sensor format factor; for example, (24 mm, f/8) comes before (50
				// mm, f/4).
				_profiles = list
					.OrderBy(p => p.SensorFormatFactor)
					.OrderBy(p => p.FocusDistance)
					.OrderBy(p => p.ApertureValue)
					.OrderBy(p => p.FocalLength)
					.ToList();
                // These bounds feed the focal-length scaling in Distance.
                MinFocal = _profiles.Min(p => p.FocalLength);
                MaxFocal = _profiles.Max(p => p.FocalLength);
            }
		}
	}

	/// <summary>
	/// Returns the identity of the first profile when the list is already loaded. Otherwise it
	/// scans the file as plain text, without XML parsing, and reads only the first list item. The
	/// result is true when at least one of LensID, LensInfo or LensPrettyName was read; a Lens
	/// value alone does not count.
	/// </summary>
	internal bool GetBestCameraProfile(out ulong lensid, out LensInfo lensinfo, out string lens, out string prettyname)
	{
		lock (_mutex)
		{
			var profile = _profiles?.FirstOrDefault();
			if (profile != null)
			{
				lensid = profile.LensID;
				lensinfo = profile.LensInfo;
				lens = profile.Lens;
				prettyname = profile.LensPrettyName;
				return true;
			}
		}
		lensid = 0;
		lensinfo = default;
		lens = null;
		prettyname = null;

		int found = 0;
		if (File.Exists(FileName))
		{
			using StreamReader sr = new StreamReader(FileName);
			string line;

			// Skips ahead to the first line containing "<rdf:li"; the item's values are expected
			// on the lines that follow.
			while ((line = sr.ReadLine()) != null)
			{
				int i = line.IndexOf("<rdf:li");
				if (i != -1)
				{
					break;
				}
			}
			line = sr.ReadLine();
			if (line != null)
			{
				// An rdf:Description on the line after the list item marks the attribute layout,
				// with one stCamera attribute per line.
				int i = line.IndexOf("<rdf:Description");
				if (i != -1)
				{
					while ((line = sr.ReadLine()) != null)
					{
						// Stops at the first line that has no stCamera text, or where that text
						// opens an element, which ends the attribute block.
						if ((i = line.IndexOf("stCamera:")) == -1) break;
						if (i > 0 && line[i - 1] == '<') break;
						line = line.Substring(i).Replace("stCamera:", "");
						if (line.StartsWith("LensID="))
						{
							// The extra 1 skips the opening quote. For the line
							// stCamera:LensID="123", stripping the prefix leaves LensID="123", i
							// becomes 8, and the substring up to the next quote is 123.
							i = "LensID=".Length + 1;
							line = line.Substring(i, line.IndexOf('"', i) - i);
							ulong.TryParse(line, out lensid);
							++found;
						}
						else if (line.StartsWith("LensInfo="))
						{
							i = "LensInfo=".Length + 1;
							line = line.Substring(i, line.IndexOf('"', i) - i);
							lensinfo = LensInfo.Parse(line);
							++found;
						}
						else if (line.StartsWith("LensPrettyName="))
						{
							i = "LensPrettyName>".Length + 1;
							line = line.Substring(i, line.IndexOf('"', i) - i);
							prettyname = line;
							++found;
						}
						else if (line.StartsWith("Lens="))
						{
							i = "Lens=".Length + 1;
							line = line.Substring(i, line.IndexOf('"', i) - i);
							lens = line;
						}
						if (found == 4) break;
					}
				}
				else
				{
					// In the element layout each line holds one
					// <stCamera:Name>value</stCamera:Name>, and the value runs from the end of the
					// opening tag to the first "</". The loop ends at the first line without an
					// stCamera element.
					while (line != null)
					{
						i = line.IndexOf("<stCamera:");
						if (i == -1) break;
						line = line.Substring(i).Replace("stCamera:", "");
						if (line.StartsWith("<LensID>"))
						{
							i = "<LensID>".Length;
							line = line.Substring(i, line.IndexOf("</", i) - i);
							ulong.TryParse(line, out lensid);
							++found;
						}
						else if (line.StartsWith("<LensInfo>"))
						{
							i = "<LensInfo>".Length;
							line = line.Substring(i, line.IndexOf("</", i) - i);
							lensinfo = LensInfo.Parse(line);
							++found;
						}
						else if (line.StartsWith("<LensPrettyName>"))
						{
							i = "<LensPrettyName>".Length;
							line = line.Substring(i, line.IndexOf("</", i) - i);
							prettyname = line;
							++found;
						}
						else if (line.StartsWith("<Lens>"))
						{
							i = "<Lens>".Length;
							line = line.Substring(i, line.IndexOf("</", i) - i);
							lens = line;
						}
						if (found == 4)
							return true;
						line = sr.ReadLine();
					}
				}
			}
		}
		return found > 0;
	}

	/// <summary>
	/// When nothing is loaded, this parses the XML but fills only the first item and does not store
	/// it in _profiles, so the next call parses the file again. A missing pretty name comes back as
	/// an empty string, not null.
	/// </summary>
	internal bool GetFallbackCameraProfile(out ulong lensid, out LensInfo lensinfo, out string prettyname)
	{
		lock (_mutex)
		{
			var profile = _profiles?.FirstOrDefault();
			if (profile == null && File.Exists(FileName))
			{
				XmlDocument xdoc = new();
				xdoc.Load(FileName);
				// The first child of the first child is the first profile item under the list,
				// handled the same way as each item in LoadProfileLibrary.
				var description = xdoc.GetElementsByTagName("photoshop:CameraProfiles")[0].FirstChild.FirstChild;
				profile = new LensProfile();
				if (description.FirstChild.LocalName == "Description")
				{
					Fill(profile, description.FirstChild.Attributes);
					Fill(profile, description.FirstChild.ChildNodes);
				}
				else
				{
					Fill(profile, description.ChildNodes);
				}
			}
			if (profile != null)
			{
				lensid = profile.LensID;
				lensinfo = profile.LensInfo;
				prettyname = profile.LensPrettyName ?? string.Empty;
				return true;
			}
		}
		lensid = 0;
		lensinfo = default;
		prettyname = string.Empty;
		return false;
	}

	public double MinFocal { get; set; }

	public double MaxFocal { get; set; }

    /// <summary>
    /// Euclidean distance in a space where focal length is scaled to 0..1 by the loaded range,
    /// aperture becomes 8 divided by the f-number, and focus distance becomes 0.1 divided by the
    /// distance. With MinFocal 24 and MaxFocal 70, for example, 47 mm maps to 0.5, f/4 to 2 and 1 m
    /// to about 0.1.
    /// </summary>
    public double Distance(LensProfile profile, double focalLength, double apertureValue, double focusDistance)
    {
        // Normalized focal length.
        double nf1 = focalLength - MinFocal;
        double nf2 = profile.FocalLength - MinFocal;
        double nfmax = MaxFocal - MinFocal;
        // A zero range means the set has a single focal length; the offsets from MinFocal are then
        // used unscaled.
        if (0 != nfmax)
        {
            nf1 /= nfmax;
            nf2 /= nfmax;
        }
        double fs1 = 8 / apertureValue;
        double fs2 = 8 / profile.ApertureValue;

        // 0.1f is a float literal, so the numerator is the float nearest 0.1, widened to double.
        double dd1 = 0.1f / focusDistance;
        double dd2 = 0.1f / profile.FocusDistance;

        double df = nf2 - nf1;
        double da = fs2 - fs1;
        double dd = dd2 - dd1;

        return System.Math.Sqrt(df * df + da * da + dd * dd);
    }

    /// <summary>
    /// Expects src sorted ascending by focal length, as Profiles is, so the distinct values come
    /// out ascending and First and Last are the bounds. The request is clamped into that range and
    /// placed between two neighbouring values: dst1 and dst2 get the profiles at the lower and
    /// upper value, t is the fraction between them, and the clamped value is returned.
    /// </summary>
    public double GetBestFocalLength(double focalLength, List<LensProfile> src, out List<LensProfile> dst1, out List<LensProfile> dst2, out double t)
    {
        var focalLengths = src.Select(p => p.FocalLength).Distinct().ToArray();
        focalLength = focalLength.Clamp(focalLengths.First(), focalLengths.Last());
        if (focalLengths.Length == 1)
        {
            t = 0;
            dst1 = dst2 = src.ToList();
        }
        else
        {
            int index = 0;
            // Advances while the target is above the next value. Because clamping keeps the target
            // at most equal to the last value, index stops at Length - 2 at the latest, so index +
            // 1 stays in range.
            while (index < focalLengths.Length && focalLength > focalLengths[index + 1])
                ++index;

            if (focalLength == focalLengths[index])
            {
                t = 0;
                dst1 = dst2 = src.Where(p => p.FocalLength == focalLengths[index]).ToList();
            }
            else if (focalLength == focalLengths[index + 1])
            {
                t = 1;
                dst1 = dst2 = src.Where(p => p.FocalLength == focalLengths[index + 1]).ToList();
            }
            else
            {
                // With values 24, 35 and 70 and a request of 50, index stops at 1 and t is (50 -
                // 35) / (70 - 35), about 0.43; dst1 then holds the 35 mm profiles and dst2 the 70
                // mm ones.
                t = (focalLength - focalLengths[index]) / (focalLengths[index + 1] - focalLengths[index]);
                dst1 = src.Where(p => p.FocalLength == focalLengths[index]).ToList();
                dst2 = src.Where(p => p.FocalLength == focalLengths[index + 1]).ToList();
            }
        }
        return focalLength;
    }

    /// <summary>
    /// Same bracketing as GetBestFocalLength, applied to aperture values. When src is a single
    /// focal length taken from the sorted list, its apertures are ascending.
    /// </summary>
    public double GetBestApertureValue(double apertureValue, List<LensProfile> src, out List<LensProfile> dst1, out List<LensProfile> dst2, out double t)
    {
        var apertureValues = src.Select(p => p.ApertureValue).Distinct().ToArray();
        apertureValue = apertureValue.Clamp(apertureValues.First(), apertureValues.Last());
        if (apertureValues.Length == 1)
        {
            t = 0;
            dst1 = dst2 = src.ToList();
        }
        else
        {
            int index = 0;
            while (index < apertureValues.Length && apertureValue > apertureValues[index + 1])
                ++index;

            if (apertureValue == apertureValues[index])
            {
                t = 0;
                dst1 = dst2 = src.Where(p => p.ApertureValue == apertureValues[index]).ToList();
            }
            else if (apertureValue == apertureValues[index + 1])
            {
                t = 1;
                dst1 = dst2 = src.Where(p => p.ApertureValue == apertureValues[index + 1]).ToList();
            }
            else
            {
                t = (apertureValue - apertureValues[index]) / (apertureValues[index + 1] - apertureValues[index]);
                dst1 = src.Where(p => p.ApertureValue == apertureValues[index]).ToList();
                dst2 = src.Where(p => p.ApertureValue == apertureValues[index + 1]).ToList();
            }
        }
        return apertureValue;
    }

    /// <summary>
    /// Same bracketing, applied to focus distances. It relies on src holding a single focal length
    /// and aperture, so that its distances are ascending.
    /// </summary>
    public double GetBestFocusDistance(double focusDistance, List<LensProfile> src, out List<LensProfile> dst1, out List<LensProfile> dst2, out double t)
    {
        var focusDistances = src.Select(p => p.FocusDistance).Distinct().ToArray();
        focusDistance = focusDistance.Clamp(focusDistances.First(), focusDistances.Last());
        if (focusDistances.Length == 1)
        {
            t = 0;
            dst1 = dst2 = src.ToList();
        }
        else
        {
            int index = 0;
            while (index < focusDistances.Length && focusDistance > focusDistances[index + 1])
                ++index;

            if (focusDistance == focusDistances[index])
            {
                t = 0;
                dst1 = dst2 = src.Where(p => p.FocusDistance == focusDistances[index]).ToList();
            }
            else if (focusDistance == focusDistances[index + 1])
            {
                t = 1;
                dst1 = dst2 = src.Where(p => p.FocusDistance == focusDistances[index + 1]).ToList();
            }
            else
            {
                t = (focusDistance - focusDistances[index]) / (focusDistances[index + 1] - focusDistances[index]);
                dst1 = src.Where(p => p.FocusDistance == focusDistances[index]).ToList();
                dst2 = src.Where(p => p.FocusDistance == focusDistances[index + 1]).ToList();
            }
        }
        return focusDistance;
    }

    /// <summary>
    /// Returns false only when nothing is loaded; every other path returns a profile.
    /// </summary>
    public bool TryGetLensProfile(double cropFactor, double focalLength, double apertureValue, double focusDistance, out LensProfile result)
    {
        if (Profiles == null || Profiles.Count == 0)
        {
            result = null;
            return false;
        }
        // A single profile is returned as is, without bracketing.
        if (Profiles.Count == 1)
        {
			result = Profiles[0];
			return true;
        }

        // The focal bracket splits into two lists, each is bracketed by aperture, and each of
        // those four is bracketed by focus distance, giving the eight corners of a cube. When a t
        // is 0 or 1 both sides share one list, so each list indexed with [0] below has at least
        // one entry.
        GetBestFocalLength(focalLength, Profiles, out List<LensProfile> fl1, out List<LensProfile> fl2, out double tf);

        GetBestApertureValue(apertureValue, fl1, out List<LensProfile> fl1_av1, out List<LensProfile> fl1_av2, out double tav1);
        GetBestApertureValue(apertureValue, fl2, out List<LensProfile> fl2_av1, out List<LensProfile> fl2_av2, out double tav2);

        GetBestFocusDistance(focusDistance, fl1_av1, out List<LensProfile> fl1_av1_fd1, out List<LensProfile> fl1_av1_fd2, out double tfd1);
        GetBestFocusDistance(focusDistance, fl1_av2, out List<LensProfile> fl1_av2_fd1, out List<LensProfile> fl1_av2_fd2, out double tfd2);
        GetBestFocusDistance(focusDistance, fl2_av1, out List<LensProfile> fl2_av1_fd1, out List<LensProfile> fl2_av1_fd2, out double tfd3);
        GetBestFocusDistance(focusDistance, fl2_av2, out List<LensProfile> fl2_av2_fd1, out List<LensProfile> fl2_av2_fd2, out double tfd4);

        LensProfile[] dst = new LensProfile[] {
            fl1_av1_fd1[0], // f(0, 0, 0)
            fl1_av1_fd2[0], // f(0, 0, 1)
            fl1_av2_fd1[0], // f(0, 1, 0)
            fl1_av2_fd2[0], // f(0, 1, 1)
            fl2_av1_fd1[0], // f(1, 0, 0)
            fl2_av1_fd2[0], // f(1, 0, 1)
            fl2_av2_fd1[0], // f(1, 1, 0)
            fl2_av2_fd2[0] // f(1, 1, 1)
        };

        // These trilinear weights sum to 1, because each level splits its parent's weight by t and
        // 1 - t. With tf at 0.5 and every other t at 0, w[0] and w[4] are 0.5 and the rest are 0.
        double[] w = new double[] {
            (1 - tf) * (1 - tav1) * (1 - tfd1),
            (1 - tf) * (1 - tav1) * tfd1,
            (1 - tf) * tav1 * (1 - tfd2),
            (1 - tf) * tav1 * tfd2,
            tf * (1 - tav2) * (1 - tfd3),
            tf * (1 - tav2) * tfd3,
            tf * tav2 * (1 - tfd4),
            tf * tav2 * tfd4
        };

        // A weight close to 1 means the request sits on one corner, so that stored profile is
        // returned unchanged instead of a blend.
        for (int iprofiles = 0; iprofiles < 8; ++iprofiles)
        {
            if (w[iprofiles].IsClose(1))
            {
                result = dst[iprofiles];
                return true;
            }
        }

        // The blend copies camera, lens and image identity from the first corner, and the loop
        // below passes every corner to AddWeighted.
        result = new LensProfile() 
        { 
			Author = dst[0].Author,
			Make = dst[0].Make,
			Model = dst[0].Model,
			UniqueCameraModel = dst[0].UniqueCameraModel,
			CameraPrettyName = dst[0].CameraPrettyName,
			ProfileName = dst[0].ProfileName,

			Lens = dst[0].Lens,
			LensInfo = dst[0].LensInfo,
			LensID = dst[0].LensID,
			LensPrettyName = dst[0].LensPrettyName,

			ImageWidth = dst[0].ImageWidth,
			ImageLength = dst[0].ImageLength,
			XResolution = dst[0].XResolution,
			YResolution = dst[0].YResolution,

			CameraRawProfile = dst[0].CameraRawProfile,

			SensorFormatFactor = dst[0].SensorFormatFactor,
		};
        // Every corner is passed with its weight, including corners whose weight is zero.
        for (int iprofiles = 0; iprofiles < 8; ++iprofiles)
        {
            result.AddWeighted(dst[iprofiles], w[iprofiles]);
        }

        return true;
    }
}
