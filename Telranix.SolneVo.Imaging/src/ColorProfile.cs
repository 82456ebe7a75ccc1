/*
 * Wraps an ICC colour profile that can be reached through raw bytes, a WPF ColorContext, a parsed
 * ICCProfile or a file path, and builds whichever form is asked for from whichever is present.
 * Getters cache what they derive in the internal fields, which ColorProfileSource also reads
 * directly. Some getters write the bytes to the colour-profiles directory, under the profile name
 * with spaces removed, so that a file-backed ColorContext can be made. Equality checks the name
 * first, then a shared existing file, then the byte content.
 */
using Telranix.SolneVo.Core;
using System;
using System.Colorimetry;
using System.IO;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging
{
	public class ColorProfile : IEquatable<ColorProfile>
	{
		private bool isKnown;

		internal string name;

		internal byte[] profileBytes;

		internal ColorContext colorContext;

		internal ICCProfile icc;

		internal string fileName;

		public string FileName
		{
			get
			{
				// When no path is set, this writes ProfileBytes to the derived path only if no
				// file exists there yet, so an existing file is reused even if its content
				// differs. It reads the name field and does not derive a name.
				if (string.IsNullOrEmpty(fileName))
				{
					string filePath = Path.Combine(DirectoryHelper.ColorProfilesDirectory, name.Replace(" ", "") + ".icc");
					if (!File.Exists(filePath))
					{
						File.WriteAllBytes(filePath, ProfileBytes);
					}
					fileName = filePath;
					if (icc != null)
					{
						icc.FileName = filePath;
					}
				}
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}

		public bool IsKnown
		{
			get
			{
				return isKnown;
			}
			internal set
			{
				isKnown = value;
			}
		}

		public string Name
		{
			get
			{
				if (string.IsNullOrEmpty(name))
				{
					if (icc != null)
					{
						name = icc.Description;
					}
					else if (ProfileBytes != null)
					{
						bool flag = false;
						// When the array is longer than 40 bytes and the big-endian value at
						// offset 36 differs from the constant, ICCProfile parses the whole array.
						// Otherwise the tag table is scanned by hand.
						if (profileBytes.Length > 40 && BitConverterBE.ToUInt32(profileBytes, 36) != 1633907568u)
						{
							flag = true;
						}
						if (flag)
						{
							icc = new ICCProfile(profileBytes);
							name = icc.Description;
						}
						else
						{
							// The tag count is at byte 128, and each 12-byte entry holds a
							// signature, a data offset and a size, all big-endian. For example,
							// the third entry starts at 132 + 2*12 = 156. If no description tag is
							// found, name stays null.
							int offset = 128;
							int tagCount = (int)BitConverterBE.ToUInt32(profileBytes, offset);
							offset += 4;
							for (int i = 0; i < tagCount; i++)
							{
								if (BitConverterBE.ToUInt32(profileBytes, offset) == (uint)ProfileTag.ProfileDescription)
								{
									int index = (int)BitConverterBE.ToUInt32(profileBytes, offset + 4);
									int len = (int)BitConverterBE.ToUInt32(profileBytes, offset + 8);
									name = ICCProfile.ToString(profileBytes, index, len);
									break;
								}
								offset += 12;
							}
						}
					}
				}
				return name;
			}
			set
			{
				name = value;
			}
		}

		public byte[] ProfileBytes
		{
			get
			{
				// Sources are tried in this order: ColorContext, ICCProfile, an existing fileName,
				// then the file derived from name. The exception is thrown only when name is also
				// empty. A name whose file is missing returns null.
				if (profileBytes == null)
				{
					if (colorContext != null)
					{
						profileBytes = colorContext.GetProfileBytes();
					}
					else if (icc != null)
					{
						profileBytes = icc.ProfileBytes;
					}
					else if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
					{
						profileBytes = File.ReadAllBytes(fileName);
					}
					else if (!string.IsNullOrEmpty(name))
					{
						string filePath = Path.Combine(DirectoryHelper.ColorProfilesDirectory, name.Replace(" ", "") + ".icc");
						if (File.Exists(filePath))
						{
							profileBytes = File.ReadAllBytes(filePath);
							fileName = filePath;
						}
					}
					else
					{
						throw new InvalidOperationException("Cannot retrieve profile bytes information.");
					}
				}
				return profileBytes;
			}
			set
			{
				profileBytes = value;
			}
		}

		public ColorContext ColorContext
		{
			get
			{
				if (colorContext == null)
				{
					// An existing file wins. Otherwise Name is read, which can derive the name
					// from bytes or icc, before the name field is used to build the path.
					if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
					{
						colorContext = new ColorContext(new Uri(fileName));
					}
					else if (!string.IsNullOrEmpty(Name))
					{
						string filePath = Path.Combine(DirectoryHelper.ColorProfilesDirectory, name.Replace(" ", "") + ".icc");
						if (!File.Exists(filePath))
						{
							// Uses ProfileBytes, so bytes that were never loaded are fetched from
							// whichever source is present.
							File.WriteAllBytes(filePath, ProfileBytes);
						}
						fileName = filePath;
						if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
						{
							colorContext = new ColorContext(new Uri(fileName));
						}
					}
				}
				return colorContext;
			}
			set
			{
				colorContext = value;
			}
		}

		public ICCProfile ICCProfile
		{
			get
			{
				if (icc == null)
				{
					// This uses the bytes field and not ProfileBytes, so it never loads bytes from
					// a ColorContext. A stale path is cleared, and null is returned when neither
					// source exists.
					if (profileBytes != null)
					{
						icc = new ICCProfile(profileBytes);
					}
					else if (!string.IsNullOrEmpty(fileName))
					{
						if (File.Exists(fileName))
						{
							icc = new ICCProfile(fileName);
							return icc;
						}
						fileName = null;
					}
				}
				return icc;
			}
			set
			{
				icc = value;
			}
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ColorProfile);
		}

		public bool Equals(ColorProfile p)
		{
			if ((object)p == null)
			{
				return false;
			}
			if ((object)this == p)
			{
				return true;
			}
			// The name and file matches avoid loading bytes. The byte comparison falls back to
			// ProfileBytes on both objects, which can read files or throw.
			if (!string.IsNullOrEmpty(name) && name == p.name)
			{
				return true;
			}
			if (!string.IsNullOrEmpty(fileName) && fileName == p.fileName && File.Exists(fileName))
			{
				return true;
			}
			return ColorProfileSource.EqualBytesLongUnrolled(ProfileBytes, p.ProfileBytes);
		}

		public static bool operator ==(ColorProfile lhs, ColorProfile rhs)
		{
			// A null left side equals only a null right side. Otherwise Equals decides, and it
			// returns false for a null right side.
			if ((object)lhs == null)
			{
				if ((object)rhs == null)
				{
					return true;
				}
				return false;
			}
			return lhs.Equals(rhs);
		}

		public static bool operator !=(ColorProfile lhs, ColorProfile rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Returns the raw field, so a profile whose name has not been derived yet prints as null.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
