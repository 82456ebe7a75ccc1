/*
 * Reads a colour profile from raw bytes and exposes its header fields, white and black points, RGB
 * primaries, tone curves and lookup tables. The constructor looks for the ICC signature at byte
 * 36. If it is found, BuildHeaders decodes the fixed 128-byte header and BuildTags indexes the tag
 * table into the tags dictionary. Otherwise the bytes are deserialized as an XML ColorDeviceModel,
 * whose Bradford adaptation matrix is kept in cdmMatrix. Most getters then branch on whether
 * cdmProfile is set, reading either the XML measurement data or a tag window decoded by the static
 * To* helpers. Tone curves are decoded on first access and cached per channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Media;

namespace System.Colorimetry
{
    /// <summary>
    /// Holds one profile in one of two forms, binary ICC or colour device model XML. Whether
    /// cdmProfile is non-null is the single test that every branching getter below uses to choose
    /// between them.
    /// </summary>
    public class ICCProfile
    {
        /// <summary>
        /// FileName
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Check if the Matrix is fill with 0 or initialized
        /// </summary>
        /// <returns></returns>
        public bool IsMatrixEmpty()
        {
            // Each RedPrimary.X style access runs the full primary getter again, so this can
            // trigger up to nine tag decodes or matrix transforms. The result is true only when
            // all nine components compare exactly equal to 0.
            return RedPrimary.X == 0 && RedPrimary.Y == 0 && RedPrimary.Z == 0 &&
                GreenPrimary.X == 0 && GreenPrimary.Y == 0 && GreenPrimary.Z == 0 &&
                BluePrimary.X == 0 && BluePrimary.Y == 0 && BluePrimary.Z == 0;
        }

        /// <summary>
        /// Profile bytes
        /// </summary>
        public byte[] ProfileBytes { get { return this.profileBytes; } }
        /// <summary>
        /// Assigned once in the constructor and never replaced afterwards. Every BufferOffsetSize
        /// in tags is built over this array, and the ProfileBytes getter returns the field itself.
        /// </summary>
        private byte[] profileBytes;

        /// <summary>
        /// Set only on the device model path, inside CreateColorDeviceModelFromBytes. BlackPoint,
        /// WhitePoint and the three primary getters pass their measured values through it, so all
        /// of them end up in the same D50-relative space as the Illuminant computed there.
        /// </summary>
        private ColorMatrix cdmMatrix;

        /// <summary>
        /// Deserializes the bytes as a ColorDeviceModel and fills the header-like properties from
        /// it. It returns normally only for an RGB virtual device; every other outcome throws
        /// NotSupportedException. It must run before any getter that reads cdmProfile or cdmMatrix.
        /// </summary>
        private void CreateColorDeviceModelFromBytes(byte[] value)
        {
            // Becomes true only once an RGB virtual device has been read. Any other model, a null
            // deserialization result, or an exception thrown before this flag is set leaves it
            // false and leads to the throw at the end. An exception raised after the flag is set
            // is swallowed by the catch, and the profile is still accepted.
            bool done = false;
            using (MemoryStream stream = new MemoryStream(value))
            {
                try
                {
                    // XmlSerializer reads the whole stream as a ColorDeviceModel. The as cast
                    // turns a result of another type into null, so the null check below covers
                    // that case as well.
                    XmlSerializer serializer = new XmlSerializer(typeof(ColorDeviceModel));
                    this.cdmProfile = serializer.Deserialize(stream) as ColorDeviceModel;

                    if (this.cdmProfile != null)
                    {
                        if (this.cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                            // Measured values are divided by 100, so a white with Y = 100 becomes
                            // Y = 1.0. This is the same scale the ICC path reads from its XYZ
                            // tags.
                            XYZ whitePoint = new XYZ(rgbVirtualDevice.MeasurementData.WhitePrimary.X / 100f, rgbVirtualDevice.MeasurementData.WhitePrimary.Y / 100f, rgbVirtualDevice.MeasurementData.WhitePrimary.Z / 100f);
                            this.cdmMatrix = new ColorMatrix();
                            // Builds the Bradford adaptation from the measured white to D50
                            // (0.96422, 1.0, 0.82521). This has to happen before the Transform
                            // call below and before any later getter uses cdmMatrix; otherwise
                            // they would run against an unadapted matrix.
                            this.cdmMatrix.ChromaticAdaptation(whitePoint, new XYZ(0.96422f, 1.0f, 0.82521f), AdaptationMethod.Bradford);
                            // Passes the measured white through its own adaptation to D50, so the
                            // stored Illuminant is the adapted white and should land near D50.
                            // WhitePoint later performs the same transform on the same data.
                            this.Illuminant = this.cdmMatrix.Transform(whitePoint);
                            if (rgbVirtualDevice.MeasurementData != null)
                            {
                                this.CreateDate = rgbVirtualDevice.MeasurementData.TimeStamp;
                            }

                            done = true;
                        }

                        // These three values are fixed for every device model, whatever its
                        // contents. They are assigned even when the profile goes on to be rejected
                        // because it is not an RGB virtual device.
                        this.DeviceClass = DeviceClassEnum.DisplayDevice;
                        this.ColorSpace = ColorSpaceSignature.rgbData;
                        this.ProfileConnectionColorSpace = ColorSpaceSignature.XYZData;

                        // Creator is replaced only by non-empty author text. Otherwise it keeps
                        // whatever value it already had.
                        if (this.cdmProfile.Author != null)
                        {
                            if (this.cdmProfile.Author.Text != null)
                            {
                                if (!string.IsNullOrEmpty(this.cdmProfile.Author.Text.Value))
                                {
                                    this.Creator = this.cdmProfile.Author.Text.Value;
                                }
                            }
                        }

                        // ProfileId receives the model's ID field directly, with no formatting;
                        // this differs from the ICC path, where it is formatted from 16 header
                        // bytes.
                        this.ProfileId = this.cdmProfile.ID;
                    }
                }
                catch (Exception)
                {
                }
            }

            if (!done)
            {
                // The rejection message carries the input length, the Base64 length, the file name
                // if one is already set, and the Base64 payload, and is cut to 255 characters. For
                // example, a 300-byte input gives a 400-character Base64 string, so the message
                // keeps only the first part of the payload.
                string profileRaw = Convert.ToBase64String(value);
                string fname = string.IsNullOrEmpty(this.FileName) ? "" : Path.GetFileName(this.FileName);
                string ex = $"CDM: L={value.Length}/{profileRaw.Length} F={fname} D={profileRaw}";
                throw new NotSupportedException(ex.Substring(0, Math.Min(255, ex.Length)));
            }
        }

        /// <summary>
        /// Null for binary ICC profiles and set for device model profiles. Many getters throw
        /// NotImplementedException when it is set.
        /// </summary>
        private ColorDeviceModel cdmProfile;
        public ColorDeviceModel ColorDeviceModelProfile { get { return this.cdmProfile; } }

        /// <summary>
        /// Parses the whole profile eagerly. On return either the header properties and tags are
        /// filled, or cdmProfile and cdmMatrix are. A malformed input makes the constructor throw
        /// rather than produce a partial object.
        /// </summary>
        public ICCProfile(byte[] profileBytes)
        {
            // Created before any parsing, so a device model profile still exposes an empty,
            // non-null Tags dictionary.
            this.tags = new Dictionary<ProfileTag, BufferOffsetSize>();
            if (profileBytes == null)
                throw new ArgumentNullException("profileBytes");

            this.profileBytes = profileBytes;

            // 'acsp' profile file signature
            if (profileBytes.Length > 40 && BitConverterBE.ToUInt32(profileBytes, 36) != 0x61637370u)
            {
                // Buffers longer than 40 bytes that lack the ICC signature are treated as device
                // model XML. That call either fills cdmProfile or throws, and the return skips the
                // header and tag parsing below.
                CreateColorDeviceModelFromBytes(profileBytes);
                return;
            }

            // Both calls read fixed offsets directly, so the buffer needs the full 128-byte header
            // plus the 4-byte tag count at offset 128. BuildTags does not read anything that
            // BuildHeaders sets.
            BuildHeaders();
            BuildTags();
        }

        /// <summary>
        /// Reads the profile from a file (.icc, .icm or a .cdmp colour device model).
        /// </summary>
        public ICCProfile(string fileName)
            : this(File.ReadAllBytes(fileName))
        {
            // The chained byte constructor has already finished parsing by the time this
            // assignment runs.
            this.FileName = fileName;
        }

        /// <summary>
        /// Decodes the ICC header at fixed big-endian offsets. The creation date covers bytes 24 to
        /// 35. The signature at 36 to 39 is not read again here, because the constructor has
        /// already checked it.
        /// </summary>
        private void BuildHeaders()
        {
            this.Size = (int)BitConverterBE.ToUInt32(profileBytes, 0);
            this.CMMType = Encoding.ASCII.GetString(profileBytes, 4, 4);
            // The four version bytes become major, minor, build and revision as raw integers, so
            // bytes 2, 16, 0, 0 give Version 2.16.0.0.
            this.Version = new Version(profileBytes[8], profileBytes[9], profileBytes[10], profileBytes[11]);
            this.DeviceClass = (DeviceClassEnum)BitConverterBE.ToUInt32(profileBytes, 12);
            this.ColorSpace = (ColorSpaceSignature)BitConverterBE.ToUInt32(profileBytes, 16);
            this.ProfileConnectionColorSpace = (ColorSpaceSignature)BitConverterBE.ToUInt32(profileBytes, 20);
            this.CreateDate = BitConverterBE.ToDateTimeNumber(profileBytes, 24);
            this.PrimaryPlatform = Encoding.ASCII.GetString(profileBytes, 40, 4);
            this.Flags = (ProfileFlags)BitConverterBE.ToUInt32(profileBytes, 44);
            this.Manufacturer = Encoding.ASCII.GetString(profileBytes, 48, 4);
            this.Model = Encoding.ASCII.GetString(profileBytes, 52, 4);
            // The attributes field is 8 bytes wide, which is why the next field starts at 64
            // rather than 60.
            this.Attributes = (ProfileAttributes)BitConverterBE.ToUInt64(profileBytes, 56);
            this.RenderingIntent = (ProfileRenderingIntent)BitConverterBE.ToUInt32(profileBytes, 64);
            // The three components are s15Fixed16 values at offsets 68, 72 and 76; for example the
            // raw value 0x00010000 decodes to 1.0.
            this.Illuminant = new XYZ(
                BitConverterBE.ToS15Fixed16Number(profileBytes, 68),
                BitConverterBE.ToS15Fixed16Number(profileBytes, 72),
                BitConverterBE.ToS15Fixed16Number(profileBytes, 76));
            this.Creator = Encoding.ASCII.GetString(profileBytes, 80, 4);
            // The 16-byte ID at offset 84 ends the fields read here at byte 100.
            this.ProfileId = BitConverterBE.ToString(profileBytes, 84, 16);
        }

        /// <summary>
        /// Maps each tag signature to its window inside profileBytes. BuildTags fills it once, and
        /// every ICC-path getter reads it through TryGetValue or ContainsKey.
        /// </summary>
        private Dictionary<ProfileTag, BufferOffsetSize> tags;
        public Dictionary<ProfileTag, BufferOffsetSize> Tags { get { return this.tags; } }

        /// <summary>
        /// Reads the tag table that follows the header: a 4-byte count at offset 128, then one
        /// 12-byte entry per tag holding the signature, the data offset and the data size.
        /// </summary>
        private void BuildTags()
        {
            int offset = 128;
            int count = (int)BitConverterBE.ToUInt32(profileBytes, offset);
            offset = offset + 4;

            // Entry i starts at byte 132 + 12 * i, so the third entry (i = 2) is read from bytes
            // 156 to 167.
            for (int i = 0; i < count; i++)
            {
                ProfileTag signature = (ProfileTag)BitConverterBE.ToUInt32(profileBytes, offset);
                // The offset is used as a direct index into profileBytes, so it counts from the
                // start of the profile, not from the tag table.
                int dataOffset = (int)BitConverterBE.ToUInt32(profileBytes, offset + 4);
                int dataSize = (int)BitConverterBE.ToUInt32(profileBytes, offset + 8);

                // Dictionary.Add throws ArgumentException when a signature repeats, and that
                // exception aborts construction.
                tags.Add(signature, new BufferOffsetSize(profileBytes, dataOffset, dataSize, false));
                offset = offset + 12;
            }
        }

        /// <summary>
        /// Profile's Size
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// CMM Type Signature or #ID
        /// </summary>
        public string CMMType { get; private set; }

        /// <summary>
        /// Profile Version
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// Profile/Device Class
        /// </summary>
        public DeviceClassEnum DeviceClass { get; private set; }

        /// <summary>
        /// Profile/Device Color Space
        /// </summary>
        public ColorSpaceSignature ColorSpace { get; private set; }

        /// <summary>
        /// Profile ConnectionSpace
        /// </summary>
        public ColorSpaceSignature ProfileConnectionColorSpace { get; private set; }

        /// <summary>
        /// Creation Date for the profile 
        /// </summary>
        public DateTime CreateDate { get; private set; }

        /// <summary>
        /// Primary Platform Signature (Apple,Microsoft,SGI,Sun,...) 
        /// </summary>
        public string PrimaryPlatform { get; private set; }

        /// <summary>
        /// profile flags
        /// </summary>
        public ProfileFlags Flags { get; private set; }

        /// <summary>
        /// Device Manufacturer signature
        /// </summary>
        public string Manufacturer { get; private set; }

        /// <summary>
        /// Device Model
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// Device Attributes bit fields
        /// </summary>
        public ProfileAttributes Attributes { get; private set; }

        /// <summary>
        /// Rendering Intent
        /// </summary>
        public ProfileRenderingIntent RenderingIntent { get; private set; }

        /// <summary>
        /// the profile connection space illuminant
        /// default = D50 (0.9642,1.0,0.8249)
        /// </summary>
        public XYZ Illuminant { get; private set; }

        /// <summary>
        /// Profile Creator signature
        /// </summary>
        public string Creator { get; private set; }

        /// <summary>
        /// Profile ID
        /// </summary>
        public string ProfileId { get; private set; }

        /// <summary>
        /// Builds a new matrix on every call from the three primaries, in red, green, blue order.
        /// Because each call returns a new object, XYZ2RGB can invert the result without affecting
        /// later calls.
        /// </summary>
        public ColorMatrix RGB2XYZ
        {
            get
            {
                // Create RGB Color matrix
                return new ColorMatrix(RedPrimary.X, RedPrimary.Y, RedPrimary.Z,
                    GreenPrimary.X, GreenPrimary.Y, GreenPrimary.Z,
                    BluePrimary.X, BluePrimary.Y, BluePrimary.Z);
            }
        }

        /// <summary>
        /// Inverts a newly built RGB2XYZ, so the returned matrix maps XYZ back to RGB relative to
        /// the same D50-adapted primaries.
        /// </summary>
        public ColorMatrix XYZ2RGB
        {
            get
            {
                ColorMatrix rgbMatrix = RGB2XYZ;
                rgbMatrix.Invert();
                return rgbMatrix;
            }
        }

        /// <summary>
        /// Same as XYZ2RGB, but inverts RGB2XYZ_Native, so the result works relative to the media
        /// white instead of D50.
        /// </summary>
        public ColorMatrix XYZ2RGB_Native
        {
            get
            {
                ColorMatrix rgbMatrix = RGB2XYZ_Native;
                rgbMatrix.Invert();
                return rgbMatrix;
            }
        }

        /// <summary>
        /// Starts from the same primaries as RGB2XYZ, then applies a Bradford Adaptation from D50
        /// (0.96422, 1.0, 0.82521) to WhitePoint. Note that this calls Adaptation, not the
        /// ChromaticAdaptation used elsewhere in this class.
        /// </summary>
        public ColorMatrix RGB2XYZ_Native
        {
            get
            {
                // Create RGB Color matrix
                ColorMatrix m = new ColorMatrix(RedPrimary.X, RedPrimary.Y, RedPrimary.Z, GreenPrimary.X, GreenPrimary.Y, GreenPrimary.Z, BluePrimary.X, BluePrimary.Y, BluePrimary.Z);
                m.Adaptation(new XYZ(0.96422f, 1.0f, 0.82521f), WhitePoint, AdaptationMethod.Bradford);
                return m;
            }
        }

        /// <summary>
        /// Returns the RGB-to-XYZ matrix followed by the given XYZ-to-RGB matrix. A Bradford
        /// adaptation is inserted when Illuminant and refWhite differ by more than 0.001 in any
        /// component. For example, a D50 Illuminant (0.96422, 1.0, 0.82521) against a refWhite of
        /// (0.95047, 1.0, 1.08883) differs by about 0.0138 in X, so the adaptation is applied;
        /// against D50 itself it is skipped.
        /// </summary>
        public ColorMatrix ConvertTo(XYZ refWhite, ColorMatrix xyz2rgb)
        {
            ColorMatrix m = RGB2XYZ;
            if (Math.Abs(this.Illuminant.X - refWhite.X) > 0.001f ||
                    Math.Abs(this.Illuminant.Y - refWhite.Y) > 0.001f ||
                    Math.Abs(this.Illuminant.Z - refWhite.Z) > 0.001f)
            {
                m.ChromaticAdaptation(this.WhitePoint, refWhite, AdaptationMethod.Bradford);
            }
            // Appending after the optional adaptation places xyz2rgb last in the chain held by m.
            m.Append(xyz2rgb);
            return m;
        }

        public string Copyright
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Author != null)
                    {
                        if (!string.IsNullOrEmpty(cdmProfile.Author.Text.Value))
                        {
                            return cdmProfile.Author.Text.Value;
                        }
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.Copyright, out buffer))
                    {
                        return ToString(buffer.Buffer, buffer.Offset, buffer.Size);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// On the device model path this returns the profile name, with two known names shortened
        /// to labels. On the ICC path it decodes the ProfileDescription tag through ToString. It
        /// returns null when neither applies.
        /// </summary>
        public string Description
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.ProfileName != null)
                    {
                        if (!string.IsNullOrEmpty(cdmProfile.ProfileName.Text.Value))
                        {
                            // Only these two exact strings are replaced; "scRGB virtual device
                            // model profile", for example, becomes "* wscRGB". Any other non-empty
                            // name is returned unchanged.
                            if (cdmProfile.ProfileName.Text.Value == "scRGB virtual device model profile")
                            {
                                return "* wscRGB";
                            }
                            else if (cdmProfile.ProfileName.Text.Value == "sRGB virtual device model profile")
                            {
                                return "* wsRGB";
                            }
                            return cdmProfile.ProfileName.Text.Value;
                        }
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.ProfileDescription, out buffer))
                    {
                        return ToString(buffer.Buffer, buffer.Offset, buffer.Size);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// On the device model path, the measured black is divided by 100 and passed through
        /// cdmMatrix, so it shares the adapted space of the primaries. On the ICC path, the
        /// MediaBlackPoint tag is decoded by ToXYZ. Otherwise a default-constructed XYZ is
        /// returned. The value is recomputed on every call.
        /// </summary>
        public XYZ BlackPoint
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return cdmMatrix.Transform(new XYZ(rgbVirtualDevice.MeasurementData.BlackPrimary.X / 100f, rgbVirtualDevice.MeasurementData.BlackPrimary.Y / 100f, rgbVirtualDevice.MeasurementData.BlackPrimary.Z / 100f));
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.MediaBlackPoint, out buffer))
                    {
                        return ToXYZ(buffer.Buffer, buffer.Offset);
                    }
                }
                return new XYZ();
            }
        }

        /// <summary>
        /// Resolved the same way as BlackPoint, using the measured white or the MediaWhitePoint
        /// tag. RGB2XYZ_Native and ConvertTo read it on every call, so it is decoded again each
        /// time.
        /// </summary>
        public XYZ WhitePoint
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return cdmMatrix.Transform(new XYZ(rgbVirtualDevice.MeasurementData.WhitePrimary.X / 100f, rgbVirtualDevice.MeasurementData.WhitePrimary.Y / 100f, rgbVirtualDevice.MeasurementData.WhitePrimary.Z / 100f));
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.MediaWhitePoint, out buffer))
                    {
                        return ToXYZ(buffer.Buffer, buffer.Offset);
                    }
                }
                return new XYZ();
            }
        }

        /// <summary>
        /// Recomputed on every access. The ICC path reads the RedMatrixColor tag. The device model
        /// path scales the measured red by 1/100 before adapting it, so a measured X of 41.24
        /// enters the transform as 0.4124.
        /// </summary>
        public XYZ RedPrimary
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return cdmMatrix.Transform(new XYZ(rgbVirtualDevice.MeasurementData.RedPrimary.X / 100f, rgbVirtualDevice.MeasurementData.RedPrimary.Y / 100f, rgbVirtualDevice.MeasurementData.RedPrimary.Z / 100f));
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.RedMatrixColor, out buffer))
                    {
                        return ToXYZ(buffer.Buffer, buffer.Offset);
                    }
                }
                return new XYZ();
            }
        }

        /// <summary>
        /// Same resolution as RedPrimary, using the green measurement or the GreenMatrixColor tag.
        /// </summary>
        public XYZ GreenPrimary
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return cdmMatrix.Transform(new XYZ(rgbVirtualDevice.MeasurementData.GreenPrimary.X / 100f, rgbVirtualDevice.MeasurementData.GreenPrimary.Y / 100f, rgbVirtualDevice.MeasurementData.GreenPrimary.Z / 100f));
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.GreenMatrixColor, out buffer))
                    {
                        return ToXYZ(buffer.Buffer, buffer.Offset);
                    }
                }
                return new XYZ();
            }
        }

        /// <summary>
        /// Same resolution as RedPrimary, using the blue measurement or the BlueMatrixColor tag.
        /// </summary>
        public XYZ BluePrimary
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return cdmMatrix.Transform(new XYZ(rgbVirtualDevice.MeasurementData.BluePrimary.X / 100f, rgbVirtualDevice.MeasurementData.BluePrimary.Y / 100f, rgbVirtualDevice.MeasurementData.BluePrimary.Z / 100f));
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (tags.TryGetValue(ProfileTag.BlueMatrixColor, out buffer))
                    {
                        return ToXYZ(buffer.Buffer, buffer.Offset);
                    }
                }
                return new XYZ();
            }
        }

        /// <summary>
        /// Device model profiles always report false. ICC profiles report true when any of the six
        /// AToB or BToA tags exists; the tag contents are not checked.
        /// </summary>
        public bool IsClut
        {
            get
            {
                if (cdmProfile != null)
                {
                    return false;
                }
                else
                    return (
                        tags.ContainsKey(ProfileTag.AToB0) ||
                        tags.ContainsKey(ProfileTag.BToA0) ||
                        tags.ContainsKey(ProfileTag.AToB1) ||
                        tags.ContainsKey(ProfileTag.BToA1) ||
                        tags.ContainsKey(ProfileTag.AToB2) ||
                        tags.ContainsKey(ProfileTag.BToA2));
            }
        }

        /// <summary>
        /// Decodes an 8-bit lookup table tag at startIndex. The layout is a 48-byte fixed part,
        /// then one 256-byte input table per input channel, then the grid data, then one 256-byte
        /// output table per output channel. For example, 3 inputs, 17 grid points and 3 outputs
        /// give 17 * 17 * 17 * 3 = 14739 grid bytes.
        /// </summary>
        public static Lut8 ToLut8(byte[] value, int startIndex)
        {
            Lut8 lut = new Lut8();

            // All offsets are relative to the tag start. Bytes 0 to 7 hold the type signature and
            // reserved bytes, which is why the channel counts start at offset 8.
            lut.InputChannels = value[startIndex + 8];
            lut.OutputChannels = value[startIndex + 9];
            lut.ClutPoints = value[startIndex + 10];
            // 1 byte padding
            lut.e00 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 12);
            lut.e01 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 16);
            lut.e02 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 20);
            lut.e10 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 24);
            lut.e11 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 28);
            lut.e12 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 32);
            lut.e20 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 36);
            lut.e21 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 40);
            lut.e22 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 44);
            // From here on, startIndex advances through the variable tables in file order, so the
            // three loops below must run in this sequence.
            startIndex += 48;

            lut.InputTable = new byte[lut.InputChannels][];
            for (int j = 0; j < lut.InputChannels; j++)
            {
                lut.InputTable[j] = new byte[256];
                for (int i = 0; i < 256; i++)
                {
                    lut.InputTable[j][i] = value[startIndex++];
                }
            }
            // Raises the grid point count to the power of the input count. The loop stops
            // multiplying once the product exceeds the buffer length, so the value stays far below
            // the long range even for 15 inputs of 255 points. CheckCount then rejects the
            // oversized product.
            long clutCount = lut.ClutPoints;
            for (int j = 1; j < lut.InputChannels && clutCount <= value.Length; j++)
            {
                clutCount *= lut.ClutPoints;
            }
            // Each grid value is one byte, so the product times the output count must fit in the
            // bytes remaining after the input tables.
            int count = CheckCount(clutCount * lut.OutputChannels, 1, value, startIndex);
            lut.ClutTable = new byte[count];
            for (int i = 0; i < count; i++)
            {
                lut.ClutTable[i] = value[startIndex++];
            }
            // The output tables are read immediately after the grid, continuing from the same
            // moving startIndex.
            lut.OutputTable = new byte[lut.OutputChannels][];
            for (int j = 0; j < lut.OutputChannels; j++)
            {
                lut.OutputTable[j] = new byte[256];
                for (int i = 0; i < 256; i++)
                {
                    lut.OutputTable[j][i] = value[startIndex++];
                }
            }

            return lut;
        }

        /// <summary>
        /// Decodes a 16-bit lookup table tag at startIndex. The fixed part is the same as in
        /// ToLut8, plus input and output entry counts at offsets 48 and 50. All tables hold
        /// big-endian 16-bit values, and the variable data starts at offset 52.
        /// </summary>
        public static Lut16 ToLut16(byte[] value, int startIndex)
        {
            Lut16 lut = new Lut16();

            lut.inputChan = value[startIndex + 8];
            lut.outputChan = value[startIndex + 9];
            lut.clutPoints = value[startIndex + 10];
            // 1 byte padding
            lut.e00 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 12);
            lut.e01 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 16);
            lut.e02 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 20);
            lut.e10 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 24);
            lut.e11 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 28);
            lut.e12 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 32);
            lut.e20 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 36);
            lut.e21 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 40);
            lut.e22 = BitConverterBE.ToS15Fixed16Number(value, startIndex + 44);
            // Unlike ToLut8's fixed 256 entries, each input table here has inputEnt entries and
            // each output table has outputEnt entries; a count of 4096 means 8192 bytes per
            // channel.
            lut.inputEnt = BitConverterBE.ToUInt16(value, startIndex + 48);
            lut.outputEnt = BitConverterBE.ToUInt16(value, startIndex + 50);
            startIndex += 52;
            lut.inputTable = new ushort[lut.inputChan][];
            for (int j = 0; j < lut.inputChan; j++)
            {
                lut.inputTable[j] = new ushort[lut.inputEnt];
                for (int i = 0; i < lut.inputEnt; i++)
                {
                    lut.inputTable[j][i] = BitConverterBE.ToUInt16(value, startIndex);
                    startIndex += 2;
                }
            }
            // The same bounded power calculation as in ToLut8, so a large grid cannot overflow
            // before CheckCount rejects it.
            long clutCount = lut.clutPoints;
            for (int j = 1; j < lut.inputChan && clutCount <= value.Length; j++)
            {
                clutCount *= lut.clutPoints;
            }
            // Passing element size 2 makes CheckCount count two bytes per grid value against the
            // remaining buffer.
            int count = CheckCount(clutCount * lut.outputChan, 2, value, startIndex);
            lut.clutTable = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                lut.clutTable[i] = BitConverterBE.ToUInt16(value, startIndex);
                startIndex += 2;
            }
            lut.outputTable = new ushort[lut.outputChan][];
            for (int j = 0; j < lut.outputChan; j++)
            {
                lut.outputTable[j] = new ushort[lut.outputEnt];
                for (int i = 0; i < lut.outputEnt; i++)
                {
                    lut.outputTable[j][i] = BitConverterBE.ToUInt16(value, startIndex);
                    startIndex += 2;
                }
            }

            return lut;
        }

        /// <summary>
        /// Decodes an A-to-B lookup tag. Each element's offset is measured from startIndex, and an
        /// offset of zero means that element is absent and its fields stay unset. In the code, the
        /// A curves are counted per input channel, while the M and B curves are counted per output
        /// channel.
        /// </summary>
        public static LutAToB ToLutAToB(byte[] value, int startIndex)
        {
            LutAToB lut = new LutAToB();

            lut.inputChan = value[startIndex + 8];
            lut.outputChan = value[startIndex + 9];
            // 2 byte padding
            uint offsetB = BitConverterBE.ToUInt32(value, startIndex + 12);
            uint offsetMatrix = BitConverterBE.ToUInt32(value, startIndex + 16);
            uint offsetM = BitConverterBE.ToUInt32(value, startIndex + 20);
            uint offsetCLUT = BitConverterBE.ToUInt32(value, startIndex + 24);
            uint offsetA = BitConverterBE.ToUInt32(value, startIndex + 28);

            // The curves are stored back to back. For each curve, the type decides the decoder,
            // and the element's boolean records whether it is parametric.
            if (offsetA != 0)
            {
                lut.AcurvesType = new bool[lut.inputChan];
                lut.Acurves = new float[lut.inputChan][];

                int curvesStartIndex = startIndex + (int)offsetA;
                int curveBytesRead;
                for (int i = 0; i < lut.inputChan; i++)
                {
                    ProfileType curveType = ICCProfile.ToType(value, curvesStartIndex);
                    lut.AcurvesType[i] = curveType == ProfileType.ParametricCurve;
                    if (curveType == ProfileType.Curve)
                    {
                        lut.Acurves[i] = ICCProfile.ToCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else if (curveType == ProfileType.ParametricCurve)
                    {
                        lut.Acurves[i] = ICCProfile.ToParametricCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else
                    {
                        throw new NotImplementedException("\"A\" curves[" + i + "] type = " + curveType.ToString());
                    }
                    // Rounds the curve length up to a multiple of 4 before moving on. A curve with
                    // one gamma entry reads 14 bytes and advances by 16; a type 0 parametric curve
                    // reads 16 bytes and stays at 16.
                    curveBytesRead = (curveBytesRead + 3) / 4 * 4; // Pad to 4 byte boundary
                    curvesStartIndex += curveBytesRead;
                }
            }

            // The M curves are read like the A curves, but their number is outputChan.
            if (offsetM != 0)
            {
                lut.McurvesType = new bool[lut.outputChan];
                lut.Mcurves = new float[lut.outputChan][];

                int curvesStartIndex = startIndex + (int)offsetM;
                int curveBytesRead;
                for (int i = 0; i < lut.outputChan; i++)
                {
                    ProfileType curveType = ICCProfile.ToType(value, curvesStartIndex);
                    lut.McurvesType[i] = curveType == ProfileType.ParametricCurve;
                    if (curveType == ProfileType.Curve)
                    {
                        lut.Mcurves[i] = ICCProfile.ToCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else if (curveType == ProfileType.ParametricCurve)
                    {
                        lut.Mcurves[i] = ICCProfile.ToParametricCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else
                    {
                        throw new NotImplementedException("\"M\" curves["+i+"] type = " + curveType.ToString());
                    }
                    curveBytesRead = (curveBytesRead + 3) / 4 * 4; // Pad to 4 byte boundary
                    curvesStartIndex += curveBytesRead;
                }
            }

            // The B curves are also counted by outputChan and use the same padding rule.
            if (offsetB != 0)
            {
                lut.BcurvesType = new bool[lut.outputChan];
                lut.Bcurves = new float[lut.outputChan][];

                int curvesStartIndex = startIndex + (int)offsetB;
                int curveBytesRead;
                for (int i = 0; i < lut.outputChan; i++)
                {
                    ProfileType curveType = ICCProfile.ToType(value, curvesStartIndex);
                    lut.BcurvesType[i] = curveType == ProfileType.ParametricCurve;
                    if (curveType == ProfileType.Curve)
                    {
                        lut.Bcurves[i] = ICCProfile.ToCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else if (curveType == ProfileType.ParametricCurve)
                    {
                        lut.Bcurves[i] = ICCProfile.ToParametricCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else
                    {
                        throw new NotImplementedException("\"B\" curves[" + i + "] type = " + curveType.ToString());
                    }
                    curveBytesRead = (curveBytesRead + 3) / 4 * 4; // Pad to 4 byte boundary
                    curvesStartIndex += curveBytesRead;
                }
            }

            // Reads twelve consecutive s15Fixed16 values at 4-byte steps, which is 48 bytes in
            // total.
            if (offsetMatrix != 0)
            {
                lut.m[0] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix);
                lut.m[1] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 4);
                lut.m[2] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 8);
                lut.m[3] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 12);
                lut.m[4] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 16);
                lut.m[5] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 20);
                lut.m[6] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 24);
                lut.m[7] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 28);
                lut.m[8] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 32);
                lut.m[9] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 36);
                lut.m[10] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 40);
                lut.m[11] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 44);
            }

            // The grid block starts with one grid point count per input channel. The precision
            // byte is at offset 16 within the block, and the grid values begin at offset 20.
            if (offsetCLUT != 0)
            {
                lut.clutPoints = new byte[lut.inputChan];
                for (int i = 0; i < lut.inputChan; i++)
                {
                    lut.clutPoints[i] = value[startIndex + offsetCLUT + i];
                }
                // The same bounded product as in ToLut8, but each dimension can have its own
                // count. For example, grids of 9, 9 and 9 with 3 outputs give 729 * 3 = 2187
                // values.
                long clutCount = lut.clutPoints[0];
                for (int i = 1; i < lut.inputChan && clutCount <= value.Length; i++)
                {
                    clutCount = clutCount * lut.clutPoints[i];
                }
                // A precision byte of 1 selects 8-bit values; any other value is read as 16-bit.
                int elementSize = value[startIndex + offsetCLUT + 16] == 1 ? 1 : 2;
                // With 16-bit precision, the 2187 values of the example above need 4374 bytes
                // after offset 20 of the grid block, and CheckCount checks this.
                int numCLUTValues = CheckCount(clutCount * lut.outputChan, elementSize, value, startIndex + offsetCLUT + 20);
                if (value[startIndex + offsetCLUT + 16] == 1)
                {
                    lut.clutTable8 = new byte[numCLUTValues];
                    for (int i = 0; i < numCLUTValues; i++)
                    {
                        lut.clutTable8[i] = value[startIndex + offsetCLUT + 20 + i];
                    }
                }
                else // 16 bit values per sample
                {
                    lut.clutTable16 = new ushort[numCLUTValues];
                    for (int i = 0; i < numCLUTValues; i++)
                    {
                        lut.clutTable16[i] = BitConverterBE.ToUInt16(value, startIndex + (int)offsetCLUT + 20 + (i * 2));
                    }
                }
            }

            return lut;
        }

        /// <summary>
        /// Decodes a B-to-A lookup tag with the same header and offset layout as ToLutAToB. Here
        /// the A curves are counted by outputChan, and the M and B curves by inputChan.
        /// </summary>
        public static LutBToA ToLutBToA(byte[] value, int startIndex)
        {
            LutBToA lut = new LutBToA();

            lut.inputChan = value[startIndex + 8];
            lut.outputChan = value[startIndex + 9];
            // 2 byte padding
            uint offsetB = BitConverterBE.ToUInt32(value, startIndex + 12);
            uint offsetMatrix = BitConverterBE.ToUInt32(value, startIndex + 16);
            uint offsetM = BitConverterBE.ToUInt32(value, startIndex + 20);
            uint offsetCLUT = BitConverterBE.ToUInt32(value, startIndex + 24);
            uint offsetA = BitConverterBE.ToUInt32(value, startIndex + 28);

            // The A curves come last in this direction, so there is one per output channel, each
            // padded to a 4-byte boundary.
            if (offsetA != 0)
            {
                lut.AcurvesType = new bool[lut.outputChan];
                lut.Acurves = new float[lut.outputChan][];

                int curvesStartIndex = startIndex + (int)offsetA;
                int curveBytesRead;
                for (int i = 0; i < lut.outputChan; i++)
                {
                    ProfileType curveType = ICCProfile.ToType(value, curvesStartIndex);
                    lut.AcurvesType[i] = curveType == ProfileType.ParametricCurve;
                    if (curveType == ProfileType.Curve)
                    {
                        lut.Acurves[i] = ICCProfile.ToCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else if (curveType == ProfileType.ParametricCurve)
                    {
                        lut.Acurves[i] = ICCProfile.ToParametricCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else
                    {
                        throw new NotImplementedException("\"A\" curves[" + i + "] type = " + curveType.ToString());
                    }
                    curveBytesRead = (curveBytesRead + 3) / 4 * 4; // Pad to 4 byte boundary
                    curvesStartIndex += curveBytesRead;
                }
            }

            // The M curves sit on the input side in this direction, so there is one per input
            // channel.
            if (offsetM != 0)
            {
                lut.McurvesType = new bool[lut.inputChan];
                lut.Mcurves = new float[lut.inputChan][];

                int curvesStartIndex = startIndex + (int)offsetM;
                int curveBytesRead;
                for (int i = 0; i < lut.inputChan; i++)
                {
                    ProfileType curveType = ICCProfile.ToType(value, curvesStartIndex);
                    lut.McurvesType[i] = curveType == ProfileType.ParametricCurve;
                    if (curveType == ProfileType.Curve)
                    {
                        lut.Mcurves[i] = ICCProfile.ToCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else if (curveType == ProfileType.ParametricCurve)
                    {
                        lut.Mcurves[i] = ICCProfile.ToParametricCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else
                    {
                        throw new NotImplementedException("\"M\" curves[" + i + "] type = " + curveType.ToString());
                    }
                    curveBytesRead = (curveBytesRead + 3) / 4 * 4; // Pad to 4 byte boundary
                    curvesStartIndex += curveBytesRead;
                }
            }

            // The B curves are also counted by inputChan here, the reverse of ToLutAToB.
            if (offsetB != 0)
            {
                lut.BcurvesType = new bool[lut.inputChan];
                lut.Bcurves = new float[lut.inputChan][];

                int curvesStartIndex = startIndex + (int)offsetB;
                int curveBytesRead;
                for (int i = 0; i < lut.inputChan; i++)
                {
                    ProfileType curveType = ICCProfile.ToType(value, curvesStartIndex);
                    lut.BcurvesType[i] = curveType == ProfileType.ParametricCurve;
                    if (curveType == ProfileType.Curve)
                    {
                        lut.Bcurves[i] = ICCProfile.ToCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else if (curveType == ProfileType.ParametricCurve)
                    {
                        lut.Bcurves[i] = ICCProfile.ToParametricCurve(value, curvesStartIndex, out curveBytesRead);
                    }
                    else
                    {
                        throw new NotImplementedException("\"B\" curves[" + i + "] type = " + curveType.ToString());
                    }
                    curveBytesRead = (curveBytesRead + 3) / 4 * 4; // Pad to 4 byte boundary
                    curvesStartIndex += curveBytesRead;
                }
            }

            if (offsetMatrix != 0)
            {
                lut.m[0] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix);
                lut.m[1] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 4);
                lut.m[2] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 8);
                lut.m[3] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 12);
                lut.m[4] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 16);
                lut.m[5] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 20);
                lut.m[6] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 24);
                lut.m[7] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 28);
                lut.m[8] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 32);
                lut.m[9] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 36);
                lut.m[10] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 40);
                lut.m[11] = BitConverterBE.ToS15Fixed16Number(value, startIndex + (int)offsetMatrix + 44);
            }

            // The grid has one dimension per input channel. The grid-size bound and the precision
            // byte work exactly as in ToLutAToB.
            if (offsetCLUT != 0)
            {
                lut.clutPoints = new byte[lut.inputChan];
                for (int i = 0; i < lut.inputChan; i++)
                {
                    lut.clutPoints[i] = value[startIndex + offsetCLUT + i];
                }
                long clutCount = lut.clutPoints[0];
                for (int i = 1; i < lut.inputChan && clutCount <= value.Length; i++)
                {
                    clutCount = clutCount * lut.clutPoints[i];
                }
                int elementSize = value[startIndex + offsetCLUT + 16] == 1 ? 1 : 2;
                int numCLUTValues = CheckCount(clutCount * lut.outputChan, elementSize, value, startIndex + offsetCLUT + 20);
                if (value[startIndex + offsetCLUT + 16] == 1)
                {
                    lut.clutTable8 = new byte[numCLUTValues];
                    for (int i = 0; i < numCLUTValues; i++)
                    {
                        lut.clutTable8[i] = value[startIndex + offsetCLUT + 20 + i];
                    }
                }
                else // 16 bit values per sample
                {
                    lut.clutTable16 = new ushort[numCLUTValues];
                    for (int i = 0; i < numCLUTValues; i++)
                    {
                        lut.clutTable16[i] = BitConverterBE.ToUInt16(value, startIndex + (int)offsetCLUT + 20 + (i * 2));
                    }
                }
            }

            return lut;
        }

        /// <summary>
        /// Checks that count elements of elementSize bytes fit between startIndex and the end of
        /// value, then returns the count as an int. For example, a 100-byte buffer with startIndex
        /// 20 and elementSize 2 allows at most 40 elements, and 41 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static int CheckCount(long count, int elementSize, byte[] value, long startIndex)
        {
            // Dividing the remaining bytes by the element size, instead of multiplying count by
            // it, keeps the comparison itself free of overflow.
            if (count < 0 || startIndex < 0 || startIndex > value.Length || count > (value.Length - startIndex) / elementSize)
                throw new ArgumentOutOfRangeException(nameof(count));
            return (int)count;
        }

        /// <summary>
        /// Decodes the AToB0 tag into the Lut wrapper, setting exactly one of its four members
        /// according to the tag type. Device model profiles throw, a missing tag returns null, and
        /// any other tag type throws NotImplementedException.
        /// </summary>
        public Lut AToB0
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("AToB0");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.AToB0, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return new Lut { Lut16 = ICCProfile.ToLut16(buffer.Buffer, buffer.Offset) };
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return new Lut { Lut8 = ICCProfile.ToLut8(buffer.Buffer, buffer.Offset) };
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return new Lut { LutAtoB = ICCProfile.ToLutAToB(buffer.Buffer, buffer.Offset) };
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return new Lut { LutBtoA = ICCProfile.ToLutBToA(buffer.Buffer, buffer.Offset) };
                        }

                        throw new NotImplementedException($"AToB0 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Decodes the AToB1 tag into IccMBB through the IccTag parsers, which are a separate path
        /// from the static To* decoders. Device model profiles throw, a missing tag gives null, and
        /// unlisted types throw.
        /// </summary>
        public IccMBB AToB1_MBB
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("AToB1_MBB");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.AToB1, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return IccTagLut16.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return IccTagLut8.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }

                        throw new NotImplementedException($"AToB1 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same dispatch as AToB1_MBB, applied to the BToA1 tag.
        /// </summary>
        public IccMBB BToA1_MBB
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("BToA1_MBB");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.BToA1, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return IccTagLut16.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return IccTagLut8.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }

                        throw new NotImplementedException($"BToA1 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the same tag as AToB0 but returns the IccMBB form. Each call parses the tag again,
        /// because nothing is cached.
        /// </summary>
        public IccMBB AToB0_MBB
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("AToB0_MBB");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.AToB0, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return IccTagLut16.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return IccTagLut8.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }

                        throw new NotImplementedException($"AToB0 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same dispatch, applied to the BToA0 tag. Device model profiles throw, and a missing tag
        /// returns null.
        /// </summary>
        public IccMBB BToA0_MBB
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("BToA0_MBB");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.BToA0, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return IccTagLut16.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return IccTagLut8.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }

                        throw new NotImplementedException($"BToA0 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same dispatch, applied to the AToB2 tag.
        /// </summary>
        public IccMBB AToB2_MBB
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("AToB2_MBB");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.AToB2, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return IccTagLut16.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return IccTagLut8.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }

                        throw new NotImplementedException($"AToB2 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same dispatch, applied to the BToA2 tag.
        /// </summary>
        public IccMBB BToA2_MBB
        {
            get
            {
                if (cdmProfile != null)
                {
                    throw new NotImplementedException("BToA2_MBB");
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.BToA2, out buffer))
                    {
                        ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                        if (type == ProfileType.Lut16)
                        {
                            return IccTagLut16.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.Lut8)
                        {
                            return IccTagLut8.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutAtoB)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }
                        else if (type == ProfileType.LutBtoA)
                        {
                            return IccTagLutAtoB.Parse(buffer.Buffer, buffer.Offset);
                        }

                        throw new NotImplementedException($"BToA2 type={type} not implemented");
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// On the device model path, all three channels share one measurement Item, so this answer
        /// is identical for red, green and blue. It is true for the two offset-gain forms and false
        /// for plain gamma or HDR curves. On the ICC path, only the tag's type signature is
        /// checked.
        /// </summary>
        public bool IsRedTRCParametricCurve
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainLinearGainType ||
                            rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainType;
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.RedTRC, out buffer))
                    {
                        return ICCProfile.ToType(buffer.Buffer, buffer.Offset) == ProfileType.ParametricCurve;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as IsRedTRCParametricCurve, with the ICC path looking at the GreenTRC tag.
        /// </summary>
        public bool IsGreenTRCParametricCurve
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainLinearGainType ||
                            rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainType;
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.GreenTRC, out buffer))
                    {
                        return ICCProfile.ToType(buffer.Buffer, buffer.Offset) == ProfileType.ParametricCurve;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as IsRedTRCParametricCurve, with the ICC path looking at the BlueTRC tag.
        /// </summary>
        public bool IsBlueTRCParametricCurve
        {
            get
            {
                if (cdmProfile != null)
                {
                    if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                        return rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainLinearGainType ||
                            rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainType;
                    }
                }
                else
                {
                    BufferOffsetSize buffer;
                    if (this.tags.TryGetValue(ProfileTag.BlueTRC, out buffer))
                    {
                        return ICCProfile.ToType(buffer.Buffer, buffer.Offset) == ProfileType.ParametricCurve;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Caches the decoded red curve. It stays null until RedTRC succeeds, so a missing tag or
        /// an unhandled measurement type causes a new lookup on every access.
        /// </summary>
        private float[] redTrc;
        /// <summary>
        /// Returns the cached field itself, so a caller that changes the array changes what later
        /// calls see. On the device model path, the array length encodes the curve form: 1 for
        /// gamma, 3 or 5 for offset-gain forms, TRCLength for HDR. On the ICC path, the form is
        /// given by ToCurve or ToParametricCurve.
        /// </summary>
        public float[] RedTRC
        {
            get
            {
                if (this.redTrc == null)
                {
                    if (cdmProfile != null)
                    {
                        if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                            if (rgbVirtualDevice.MeasurementData.Item is GammaType)
                            {
                                GammaType gammaType = (GammaType)rgbVirtualDevice.MeasurementData.Item;
                                this.redTrc = new float[] { gammaType.value };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainType)
                            {
                                GammaOffsetGainType gammaOffsetGainType = (GammaOffsetGainType)rgbVirtualDevice.MeasurementData.Item;
                                // Stores gamma, gain, and offset multiplied by gain. For example,
                                // Gamma 2.2, Gain 0.9 and Offset 0.1 give { 2.2, 0.9, 0.09 }.
                                this.redTrc = new float[] { gammaOffsetGainType.Gamma, gammaOffsetGainType.Gain, (gammaOffsetGainType.Offset * gammaOffsetGainType.Gain) };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainLinearGainType)
                            {
                                GammaOffsetGainLinearGainType gammaOffsetGainLinearGainType = (GammaOffsetGainLinearGainType)rgbVirtualDevice.MeasurementData.Item;
                                // Adds the reciprocal of the linear gain and the transition point
                                // to the three offset-gain values. For example, LinearGain 12.92
                                // stores about 0.0774 as the fourth element.
                                this.redTrc = new float[] { gammaOffsetGainLinearGainType.Gamma, gammaOffsetGainLinearGainType.Gain, (gammaOffsetGainLinearGainType.Offset * gammaOffsetGainLinearGainType.Gain), (1f / gammaOffsetGainLinearGainType.LinearGain), gammaOffsetGainLinearGainType.TransitionPoint };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is HDRToneResponseCurvesType)
                            {
                                HDRToneResponseCurvesType hDRToneResponseCurvesType = (HDRToneResponseCurvesType)rgbVirtualDevice.MeasurementData.Item;
                                // Copies the first TRCLength red output samples into a new float
                                // array.
                                this.redTrc = new float[hDRToneResponseCurvesType.TRCLength];
                                for (int i = 0; i < hDRToneResponseCurvesType.TRCLength; i++)
                                {
                                    this.redTrc[i] = hDRToneResponseCurvesType.RedTRC.Output[i];
                                }
                            }
                        }
                        else
                        {
                            // Non-RGB device models throw here instead of returning null.
                            throw new NotImplementedException("Only ColorDeviceModelRGBVirtualDevice is supported!");
                        }
                    }
                    else
                    {
                        BufferOffsetSize buffer;
                        // If the RedTRC tag is absent, the field stays null and the getter returns
                        // null. Tag types other than the two curve types throw.
                        if (this.tags.TryGetValue(ProfileTag.RedTRC, out buffer))
                        {
                            ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                            int bytesRead;
                            if (type == ProfileType.Curve)
                            {
                                this.redTrc = ICCProfile.ToCurve(buffer.Buffer, buffer.Offset, out bytesRead);
                            }
                            else if (type == ProfileType.ParametricCurve)
                            {
                                this.redTrc = ICCProfile.ToParametricCurve(buffer.Buffer, buffer.Offset, out bytesRead);
                            }
                            else
                            {
                                throw new NotImplementedException("RedTRC type = " + type.ToString());
                            }
                        }
                    }
                }
                return this.redTrc;
            }
        }

        /// <summary>
        /// Green counterpart of redTrc, with the same caching rule.
        /// </summary>
        private float[] greenTrc;
        /// <summary>
        /// Same resolution as RedTRC, reading the green HDR samples or the GreenTRC tag.
        /// </summary>
        public float[] GreenTRC
        {
            get
            {
                if (this.greenTrc == null)
                {
                    if (cdmProfile != null)
                    {
                        if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                            if (rgbVirtualDevice.MeasurementData.Item is GammaType)
                            {
                                GammaType gammaType = (GammaType)rgbVirtualDevice.MeasurementData.Item;
                                this.greenTrc = new float[] { gammaType.value };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainType)
                            {
                                GammaOffsetGainType gammaOffsetGainType = (GammaOffsetGainType)rgbVirtualDevice.MeasurementData.Item;
                                this.greenTrc = new float[] { gammaOffsetGainType.Gamma, gammaOffsetGainType.Gain, (gammaOffsetGainType.Offset * gammaOffsetGainType.Gain) };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainLinearGainType)
                            {
                                GammaOffsetGainLinearGainType gammaOffsetGainLinearGainType = (GammaOffsetGainLinearGainType)rgbVirtualDevice.MeasurementData.Item;
                                this.greenTrc = new float[] { gammaOffsetGainLinearGainType.Gamma, gammaOffsetGainLinearGainType.Gain, (gammaOffsetGainLinearGainType.Offset * gammaOffsetGainLinearGainType.Gain), (1f / gammaOffsetGainLinearGainType.LinearGain), gammaOffsetGainLinearGainType.TransitionPoint };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is HDRToneResponseCurvesType)
                            {
                                HDRToneResponseCurvesType hDRToneResponseCurvesType = (HDRToneResponseCurvesType)rgbVirtualDevice.MeasurementData.Item;
                                this.greenTrc = new float[hDRToneResponseCurvesType.TRCLength];
                                for (int i = 0; i < hDRToneResponseCurvesType.TRCLength; i++)
                                {
                                    this.greenTrc[i] = hDRToneResponseCurvesType.GreenTRC.Output[i];
                                }
                            }
                        }
                        else
                        {
                            throw new NotImplementedException("Only ColorDeviceModelRGBVirtualDevice is supported!");
                        }
                    }
                    else
                    {
                        BufferOffsetSize buffer;
                        if (this.tags.TryGetValue(ProfileTag.GreenTRC, out buffer))
                        {
                            ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                            int bytesRead;
                            if (type == ProfileType.Curve)
                            {
                                this.greenTrc = ICCProfile.ToCurve(buffer.Buffer, buffer.Offset, out bytesRead);
                            }
                            else if (type == ProfileType.ParametricCurve)
                            {
                                this.greenTrc = ICCProfile.ToParametricCurve(buffer.Buffer, buffer.Offset, out bytesRead);
                            }
                            else
                            {
                                throw new NotImplementedException("GreenTRC type = " + type.ToString());
                            }
                        }
                    }
                }
                return this.greenTrc;
            }
        }

        /// <summary>
        /// Blue counterpart of redTrc, with the same caching rule.
        /// </summary>
        private float[] blueTrc;
        /// <summary>
        /// Same resolution as RedTRC, reading the blue HDR samples or the BlueTRC tag.
        /// </summary>
        public float[] BlueTRC
        {
            get
            {
                if (this.blueTrc == null)
                {
                    if (cdmProfile != null)
                    {
                        if (cdmProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            ColorDeviceModelRGBVirtualDevice rgbVirtualDevice = (ColorDeviceModelRGBVirtualDevice)this.cdmProfile.Item;
                            if (rgbVirtualDevice.MeasurementData.Item is GammaType)
                            {
                                GammaType gammaType = (GammaType)rgbVirtualDevice.MeasurementData.Item;
                                this.blueTrc = new float[] { gammaType.value };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainType)
                            {
                                GammaOffsetGainType gammaOffsetGainType = (GammaOffsetGainType)rgbVirtualDevice.MeasurementData.Item;
                                this.blueTrc = new float[] { gammaOffsetGainType.Gamma, gammaOffsetGainType.Gain, (gammaOffsetGainType.Offset * gammaOffsetGainType.Gain) };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is GammaOffsetGainLinearGainType)
                            {
                                GammaOffsetGainLinearGainType gammaOffsetGainLinearGainType = (GammaOffsetGainLinearGainType)rgbVirtualDevice.MeasurementData.Item;
                                this.blueTrc = new float[] { gammaOffsetGainLinearGainType.Gamma, gammaOffsetGainLinearGainType.Gain, (gammaOffsetGainLinearGainType.Offset * gammaOffsetGainLinearGainType.Gain), (1f / gammaOffsetGainLinearGainType.LinearGain), gammaOffsetGainLinearGainType.TransitionPoint };
                            }
                            else if (rgbVirtualDevice.MeasurementData.Item is HDRToneResponseCurvesType)
                            {
                                HDRToneResponseCurvesType hDRToneResponseCurvesType = (HDRToneResponseCurvesType)rgbVirtualDevice.MeasurementData.Item;
                                this.blueTrc = new float[hDRToneResponseCurvesType.TRCLength];
                                for (int i = 0; i < hDRToneResponseCurvesType.TRCLength; i++)
                                {
                                    this.blueTrc[i] = hDRToneResponseCurvesType.BlueTRC.Output[i];
                                }
                            }
                        }
                        else
                        {
                            throw new NotImplementedException("Only ColorDeviceModelRGBVirtualDevice is supported!");
                        }
                    }
                    else
                    {
                        BufferOffsetSize buffer;
                        if (this.tags.TryGetValue(ProfileTag.BlueTRC, out buffer))
                        {
                            ProfileType type = ICCProfile.ToType(buffer.Buffer, buffer.Offset);
                            int bytesRead;
                            if (type == ProfileType.Curve)
                            {
                                this.blueTrc = ICCProfile.ToCurve(buffer.Buffer, buffer.Offset, out bytesRead);
                            }
                            else if (type == ProfileType.ParametricCurve)
                            {
                                this.blueTrc = ICCProfile.ToParametricCurve(buffer.Buffer, buffer.Offset, out bytesRead);
                            }
                            else
                            {
                                throw new NotImplementedException("BlueTRC type = " + type.ToString());
                            }
                        }
                    }
                }
                return this.blueTrc;
            }
        }

        /// <summary>
        /// Decodes a sampled curve tag. The entry count is at offset 8 and the entries start at 12.
        /// bytesRead reports 12 plus two bytes per entry, which lets the lookup table decoders step
        /// to the next curve.
        /// </summary>
        public static float[] ToCurve(byte[] value, int startIndex, out int bytesRead)
        {
            int count = (int)BitConverterBE.ToUInt32(value, startIndex + 8);
            bytesRead = 12;

            // A count of 0 is returned as a single 1.0, the same shape as a gamma of 1.
            if (count == 0) // identity response
            {
                return new float[] { 1.0f };
            }
            else if (count == 1) // Gamma
            {
                bytesRead += 2;
                // A single entry is a u8Fixed8 gamma; for example 0x0280 decodes to 2.5.
                return new float[] { BitConverterBE.ToU8Fixed8Number(value, startIndex + 12) };
            }
            else // lookup table
            {
                // CheckCount rejects counts whose 2-byte entries would run past the end of the
                // buffer.
                float[] result = new float[CheckCount(count, 2, value, (long)startIndex + 12)];
                for (int i = 0; i < count; i++)
                {
                    // Each entry is normalized by 65535, so a stored 32768 becomes about 0.500008
                    // and 65535 becomes 1.0.
                    result[i] = BitConverterBE.ToUInt16(value, startIndex + 12 + (i * 2)) / (float)ushort.MaxValue;
                    bytesRead += 2;
                }
                return result;
            }
        }

        /// <summary>
        /// Decodes a parametric curve tag. The function type is a 16-bit value at offset 8, and the
        /// s15Fixed16 parameters start at 12. Types 0 to 4 return 1, 3, 4, 5 and 7 parameters, and
        /// bytesRead is 12 plus 4 per parameter; type 3, for example, reports 32 bytes.
        /// </summary>
        public static float[] ToParametricCurve(byte[] value, int startIndex, out int bytesRead)
        {
            int parameterNum = BitConverterBE.ToUInt16(value, startIndex + 8);
            bytesRead = 12;

            if (parameterNum == 0)
            {
                // y = x^g
                bytesRead += 4;
                return new float[] { BitConverterBE.ToS15Fixed16Number(value, startIndex + 12) };
            }
            else if (parameterNum == 1)
            {
                // y = ((a*x)+b)^g | x >= -b/a
                // y = 0           | x < -b/a
                bytesRead += 12;
                return new float[] { BitConverterBE.ToS15Fixed16Number(value, startIndex + 12), BitConverterBE.ToS15Fixed16Number(value, startIndex + 16), BitConverterBE.ToS15Fixed16Number(value, startIndex + 20) };
            }
            else if (parameterNum == 2)
            {
                // y = ((a*x)+b)^g + c | x >= -b/a 
                // y = c               | x < -b/a 
                bytesRead += 16;
                return new float[] { BitConverterBE.ToS15Fixed16Number(value, startIndex + 12), BitConverterBE.ToS15Fixed16Number(value, startIndex + 16), BitConverterBE.ToS15Fixed16Number(value, startIndex + 20), BitConverterBE.ToS15Fixed16Number(value, startIndex + 24) };
            }
            else if (parameterNum == 3)
            {
                // y = ((a*x)+b)^g | x >= d 
                // y = c*x         | x < d
                bytesRead += 20;
                return new float[] { BitConverterBE.ToS15Fixed16Number(value, startIndex + 12), BitConverterBE.ToS15Fixed16Number(value, startIndex + 16), BitConverterBE.ToS15Fixed16Number(value, startIndex + 20), BitConverterBE.ToS15Fixed16Number(value, startIndex + 24), BitConverterBE.ToS15Fixed16Number(value, startIndex + 28) };
            }
            else if (parameterNum == 4)
            {
                // y = ((a*x)+b)^g + e	| x >= d 
                // y = c*x + f	        | x < d
                bytesRead += 28;
                return new float[] { BitConverterBE.ToS15Fixed16Number(value, startIndex + 12), BitConverterBE.ToS15Fixed16Number(value, startIndex + 16), BitConverterBE.ToS15Fixed16Number(value, startIndex + 20), BitConverterBE.ToS15Fixed16Number(value, startIndex + 24), BitConverterBE.ToS15Fixed16Number(value, startIndex + 28), BitConverterBE.ToS15Fixed16Number(value, startIndex + 32), BitConverterBE.ToS15Fixed16Number(value, startIndex + 36) };
            }

            // Function types above 4 throw, so callers such as the curve loops in ToLutAToB stop
            // on the first unknown curve.
            throw new NotImplementedException("ParametricCurveType  " + parameterNum + " not implemented");
        }

        public static string ToString(byte[] value, int startIndex, int length)
        {
            ProfileType type = ICCProfile.ToType(value, startIndex);
            switch (type)
            {
                case ProfileType.MultiLocalizedUnicode:
                    return ToMultiLocalizedUnicodeType(value, startIndex, length);
                case ProfileType.Text:
                    return ToText(value, startIndex, length);
                case ProfileType.TextDescription:
                    return ToTextDesc(value, startIndex, length);
                default:
                    throw new NotSupportedException();
            }
        }

        public static ProfileType ToType(byte[] value, int startIndex)
        {
            // Reads the first four bytes of a tag as its big-endian type signature.
            return (ProfileType)BitConverterBE.ToUInt32(value, startIndex);
        }

        public static XYZ ToXYZ(byte[] value, int startIndex)
        {
            // Skips the 8-byte type header, so the three s15Fixed16 components are read at offsets
            // 8, 12 and 16 of the tag.
            startIndex = startIndex + 8;
            return new XYZ(
                BitConverterBE.ToS15Fixed16Number(value, startIndex),
                BitConverterBE.ToS15Fixed16Number(value, startIndex + 4),
                BitConverterBE.ToS15Fixed16Number(value, startIndex + 8)
                );
        }

        public static string ToText(byte[] value, int startIndex, int length)
        {
            // Skips the 8-byte header and drops one more byte at the end, so a 20-byte tag yields
            // 11 ASCII characters.
            return Encoding.ASCII.GetString(value, startIndex + 8, length - 9);
        }

        /// <summary>
        /// Reads an ASCII description whose 4-byte length at offset 8 includes the terminating NUL.
        /// A count of 5 therefore returns 4 characters starting at offset 12. Any data after the
        /// ASCII part is not read.
        /// </summary>
        public static string ToTextDesc(byte[] value, int startIndex, int length)
        {
            startIndex = startIndex + 8;
            int count = (int)BitConverterBE.ToUInt32(value, startIndex);
            startIndex += 4;
            return Encoding.ASCII.GetString(value, startIndex, (count - 1));
        }

        /// <summary>
        /// Decodes only the first name record of a multi-localized Unicode tag and ignores the
        /// others. The count argument is not used; the string length and offset come from the
        /// record itself.
        /// </summary>
        public static string ToMultiLocalizedUnicodeType(byte[] value, int startIndex, int count)
        {
            startIndex = startIndex + 8;
            uint numberOfNameRecords = BitConverterBE.ToUInt32(value, startIndex);
            startIndex += 4;
            uint nameRecordSize = BitConverterBE.ToUInt32(value, startIndex);
            string language = Encoding.ASCII.GetString(value, startIndex + 4, 2);// ISO 639-1
            string country = Encoding.ASCII.GetString(value, startIndex + 6, 2);// ISO 3166-1
            uint length = BitConverterBE.ToUInt32(value, startIndex + 8);
            uint offset = BitConverterBE.ToUInt32(value, startIndex + 12);
            // startIndex has moved 12 bytes past the tag start, so subtracting 12 turns the
            // record's tag-relative offset back into a buffer index; a record offset of 28 points
            // 28 bytes into the tag. The text is decoded as big-endian UTF-16, and NUL characters
            // are trimmed from both ends.
            return Encoding.BigEndianUnicode.GetString(value, startIndex - 12 + (int)offset, (int)length).Trim('\0');
        }

        /// <summary>
        /// Matches Illuminant against a fixed list of standard white points, comparing only X and Z
        /// through IsClose. The first match wins, and Unknown is returned when nothing matches.
        /// </summary>
        public Illuminant KnownIlluminant
        {
            get
            {
                float iX = this.Illuminant.X;
                float iZ = this.Illuminant.Z;

                if (iX.IsClose(1.09850f) && iZ.IsClose(0.35585f)) return System.Illuminant.A;
                if (iX.IsClose(0.99072f) && iZ.IsClose(0.85223f)) return System.Illuminant.B;
                if (iX.IsClose(0.98074f) && iZ.IsClose(1.18232f)) return System.Illuminant.C;
                if (iX.IsClose(0.96422f) && iZ.IsClose(0.82521f)) return System.Illuminant.D50;
                if (iX.IsClose(0.95682f) && iZ.IsClose(0.92149f)) return System.Illuminant.D55;
                // D65 is tested before F7, and the two differ by only 0.00006 in X and 0.00136 in
                // Z. If the IsClose tolerance covers those differences, values near either point
                // resolve to D65.
                if (iX.IsClose(0.95047f) && iZ.IsClose(1.08883f)) return System.Illuminant.D65;
                if (iX.IsClose(0.94972f) && iZ.IsClose(1.22638f)) return System.Illuminant.D75;
                if (iX.IsClose(1.00000f) && iZ.IsClose(1.00000f)) return System.Illuminant.E;
                if (iX.IsClose(0.99186f) && iZ.IsClose(0.67393f)) return System.Illuminant.F2;
                if (iX.IsClose(0.95041f) && iZ.IsClose(1.08747f)) return System.Illuminant.F7;
                if (iX.IsClose(1.00962f) && iZ.IsClose(0.64350f)) return System.Illuminant.F11;
                return System.Illuminant.Unknown;
            }
        }
    }
}
