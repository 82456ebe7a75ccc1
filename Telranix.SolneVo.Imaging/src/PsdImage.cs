/*
 * Reads an image file section by section. Load opens the file and calls the header, color mode
 * data, image resources, layer and mask, and image data readers in that fixed order, because each
 * reader expects the stream to sit at the start of its own section and returns the bytes it
 * consumed, which Load checks against a minimum. The start of each section is kept in a field, so
 * the Thumbnail and Buffer properties can later reopen the file by FileName, seek and decode on
 * first access. Pixels are decoded per channel and row into a PsdImageBuffer through raw,
 * run-length or deflate paths, with bytes swapped for 16- and 32-bit depths. GetImage then
 * combines that buffer with the palette, resolution and profile data gathered from the resources.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;
using System;
using System.Runtime.InteropServices;
using System.IO.Compression;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public partial class PsdImage
    {
        /// <summary>
        /// Holds the fixed fields of the 26-byte file header as filled by ReadHeaderSection; its
        /// values size the pixel buffer and steer every decoding path.
        /// </summary>
        public class PsdHeader
        {
            public uint Signature { get; internal set; }
            public ushort Version { get; internal set; }
            public ushort Channels { get; internal set; }
            public uint Height { get; internal set; }
            public uint Width { get; internal set; }
            public ushort Depth { get; internal set; }
            public PsdColorMode ColorMode { get; internal set; }


            /// <summary>
            /// Rounds the bit width of one row up to a multiple of 32 bits and returns it in bytes;
            /// for example Width 10 at Depth 8 gives (80 + 31) / 32 * 4 = 12.
            /// </summary>
            public uint GetRowBytes() => (Width * Depth + 31) / 32 * 4;

            /// <summary>
            /// Counts channels beyond the color mode's base channels as alpha: grayscale and
            /// duotone have one base channel, RGB and Lab three, CMYK four, so RGB with 4 channels
            /// reports true. Every other mode reports false whatever Channels holds.
            /// </summary>
            public bool HasAlphaChannel
            {
                get
                {
                    switch (ColorMode)
                    {
                        case PsdColorMode.Grayscale:
                        case PsdColorMode.Duotone:
                            return Channels > 1;
                        case PsdColorMode.RGB:
                        case PsdColorMode.Lab:
                            return Channels > 3;
                        case PsdColorMode.CMYK:
                            return Channels > 4;
                        default:
                            return false;                            
                    }
                }
            }

            /// <summary>
            /// Picks the WPF format only from HasAlphaChannel and Depth: 32 maps to a 128-bit float
            /// format, 16 to a 64- or 48-bit format, and any other depth, including 1 and 8, to an
            /// 8-bit-per-component format. With alpha at depth 8 the result is Bgra32, whose byte
            /// order starts with blue, unlike the RGB-ordered choices.
            /// </summary>
            public PixelFormat GetWpfRgbPixelFormat()
            {
                if (HasAlphaChannel)
                {
                    if (Depth == 32)
                    {
                        return PixelFormats.Rgba128Float;
                    }

                    if (Depth == 16)
                    {
                        return PixelFormats.Rgba64;
                    }

                    return PixelFormats.Bgra32;
                }

                if (Depth == 32)
                {
                    return PixelFormats.Rgb128Float;
                }

                if (Depth == 16)
                {
                    return PixelFormats.Rgb48;
                }
                
                return PixelFormats.Rgb24;
            }
        }

        /// <summary>
        /// Carries the 28-byte header that precedes the encoded thumbnail inside resource 1036;
        /// ReadThumbnail fills every field except Data and hands only the bytes after the header to
        /// the decoder.
        /// </summary>
        public class PsdThumbnailHeader
        {
            public uint Format { get; internal set; }
            public uint Width { get; internal set; }
            public uint Height { get; internal set; }
            public uint Stride { get; internal set; }
            public uint BufferSize { get; internal set; }
            public uint SizeAfterCompression { get; internal set; }
            public ushort BitsPerPixel { get; internal set; }
            public ushort NumberOfPlanes { get; internal set; }
            public byte[] Data { get; internal set; }
        }

        /// <summary>
        /// Owns the raw color mode data block. The constructor allocates a zeroed array of the
        /// given length, which ReadColorModeDataSection then reads into, so Length equals
        /// Data.Length. For indexed images GetImage reads the palette from it as three planes of
        /// 256 bytes.
        /// </summary>
        public class PsdColorModeData
        {
            private readonly int length;
            private readonly byte[] data;

            public PsdColorModeData(int length)
            {
                this.length = length;
                this.data = new byte[length];
            }

            public int Length => length;
            public byte[] Data => data;
        }

        /// <summary>
        /// Records the length passed to its constructor.
        /// </summary>
        public class PsdImageResources
        {
            private readonly int length;
            private readonly byte[] data;

            public PsdImageResources(int length)
            {
                this.length = length;
            }

            public int Length => length;
            public byte[] Data => data;
        }

        /// <summary>
        /// Holds the length read by ReadLayerAndMaskInformationSection; that reader seeks past the
        /// section body, so only the length is recorded here.
        /// </summary>
        public class PsdLayerAndMaskInformation
        {
            private readonly long length;
            private readonly byte[] data;

            public PsdLayerAndMaskInformation(long length)
            {
                this.length = length;                
            }

            public long Length => length;
            public byte[] Data => data;
        }

        /// <summary>
        /// Locates a block in the file by absolute offset and byte size; IsValid tests only Offset
        /// against -1.
        /// </summary>
        public struct OffsetSize
        {
            public OffsetSize(long offset, long size)
            {
                Offset = offset;
                Size = size;
            }

            public long Offset { get; set; }
            public long Size { get; set; }
            public bool IsValid => Offset != -1;
        }

        public PsdHeader Header { get; internal set; }
        public PsdColorModeData ColorModeData { get; internal set; }
        public PsdImageResources ImageResources { get; internal set; }
        public PsdLayerAndMaskInformation LayerAndMaskInformation { get; internal set; }
        /// <summary>
        /// Absolute stream positions recorded by Load right after each preceding section, so each
        /// names where the next section begins; psdImageHeaderOffset is the position just past the
        /// 26-byte header.
        /// </summary>
        internal long psdImageHeaderOffset;
        internal long imageResourcesOffset;
        internal long layerMaskOffset;
        internal long imageDataOffset;
        internal long imageDataLength;

        /// <summary>
        /// Cache behind Thumbnail, set by ReadThumbnail and frozen once decoded.
        /// </summary>
        public BitmapSource _thumbnail;
        /// <summary>
        /// Decodes lazily: while nothing is cached it reopens the file, seeks to the offset
        /// recorded for resource 1036 and lets ReadThumbnail set _thumbnail. Any failure is
        /// swallowed and leaves the cache null, so the next access tries again.
        /// </summary>
        public BitmapSource Thumbnail
        {
            get
            {
                if (_thumbnail == null && thumbnailOffsetLength.IsValid)
                {
                    try
                    {
                        using (var stream = GetStream())
                        {
                            stream.Seek(thumbnailOffsetLength.Offset, SeekOrigin.Begin);
                            ReadThumbnail(stream);
                        }
                    }
                    catch {}
                }
                return _thumbnail;
            }
        }

        /// <summary>
        /// Absolute position and size of the thumbnail resource data, recorded while the resources
        /// are parsed.
        /// </summary>
        internal OffsetSize thumbnailOffsetLength;

        private string fileName;
        public string FileName { get => fileName; private set => fileName = value; }

        /// <summary>
        /// Opens a new read-only stream on FileName that lets other readers share the file; callers
        /// dispose it, so the lazy properties never keep the file open between accesses.
        /// </summary>
        private Stream GetStream()
        {
            return new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Returns null when the pixel data cannot be loaded. For Indexed mode with color mode data
        /// present it builds a palette whose entry i takes red, green and blue from bytes i, 256 +
        /// i and 512 + i of the table.
        /// </summary>
        public PsdRgbImageBitmap GetImage(bool allowSixteenBits)
        {
            PsdImageBuffer imageBuffer = Buffer;
            if (imageBuffer == null)
                return null;

            BitmapPalette palette = null;
            if (Header.ColorMode == PsdColorMode.Indexed)
            {
                if (ColorModeData?.Data?.Length > 0)
                {
                    byte[] colorTable = ColorModeData.Data;
                    int colorCount = IndexedColorTableCount;
                    int transparentIndex = TransparencyIndex;
                    // Offsets 768 and 770 lie just past the three 256-byte planes; when this block
                    // size is present, these two values take precedence over resources 1046 and
                    // 1047.
                    if (colorTable.Length == 772)
                    {
                        // palette followed by color count and transparency index
                        colorCount = System.BitConverterBE.ToUInt16(colorTable, 768);
                        transparentIndex = System.BitConverterBE.ToUInt16(colorTable, 770);
                    }

                    var colors = new List<Color>(colorCount);
                    for (int i = 0; i < colorCount; i++)
                    {
                        // Example: with count 3 and transparent index 1, entries 0 and 2 are
                        // opaque and entry 1 gets alpha 0 with its stored red, green and blue.
                        if (transparentIndex == i)
                            colors.Add(Color.FromArgb(0, colorTable[i], colorTable[256 + i], colorTable[512 + i]));
                        else
                            colors.Add(Color.FromRgb(colorTable[i], colorTable[256 + i], colorTable[512 + i]));
                    }
                    palette = new BitmapPalette(colors);
                }
            }

            // The resolution comes from resource 1005 and the profile from resource 1039; either
            // keeps its default when that resource was not read.
            return new PsdRgbImageBitmap(imageBuffer, Header.ColorMode, ResolutionInfo.HorizontalResolution, ResolutionInfo.VerticalResolution, palette, ProfileBytes, allowSixteenBits);
        }

        /// <summary>
        /// Needs a seekable stream: it rewinds to the start, compares the first four bytes with the
        /// header signature and restores the caller's position, so it can run mid-read without
        /// moving the stream. Streams shorter than four bytes are rejected before any read.
        /// </summary>
        public static bool IsPSD(Stream stream)
        {
            if (stream.Length < 4)
                return false;

            long position = stream.Position;
            if (position != 0)
                stream.Seek(0, SeekOrigin.Begin);

            var bytes = new byte[4];
            stream.Read(bytes, 0, 4);
            bool isPsd = System.BitConverterBE.ToUInt32(bytes, 0) == 0x38425053; // '8BPS'
            stream.Seek(position, SeekOrigin.Begin);
            return isPsd;
        }

        /// <summary>
        /// Any exception from opening or reading, such as a missing file or denied access, is
        /// reported as false instead of thrown.
        /// </summary>
        public static bool IsPSD(string fileName)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return IsPSD(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes a packbits stream decompressing it if required.
        /// Writes the number of bytes unpacked into the provided destination buffer.
        /// </summary>
        /// <param name="bytes">The source byte array</param>
        /// <param name="offset">The offset to the encoded data in <code>bytes</code></param>
        /// <param name="count">Length of the source data</param>
        /// <param name="dest">The output buffer</param>
        /// <returns>The number of bytes decoded into <code>dest</code>.</returns>
        public static int DecodeRLE(byte[] bytes, int offset, int count, Span<byte> dest)
        {
            // Each control byte n is taken as signed: 0 to 127 copies the next n + 1 bytes
            // literally, -1 to -127 repeats the single next byte 1 - n times, and -128 does
            // nothing. Example: bytes 02 41 42 43 FE 5A decode to 41 42 43 5A 5A 5A and return 6.
            int j = 0;
            int end = offset + count;
            while (offset < end)
            {
                int n = bytes[offset++];
                // Values 128 to 255 become -128 to -1, so 0xFE becomes -2 and means three copies.
                if (n >= 128) { n -= 256; } //0x80 = -128
                if (0 <= n && n <= 127)
                {
                    for (int k = 0; k < 1 + n; k++) { dest[j++] = bytes[offset++]; }
                }
                else if (n != -128)
                {
                    for (int k = 0; k < 1 - n; k++) { dest[j++] = bytes[offset]; }
                    offset++;
                }
            }
            return j;
        }

        /// <summary>
        /// Returns null instead of throwing when a section check fails or any exception occurs.
        /// flags decides which optional resources are read and whether pixels are decoded now;
        /// without PsdLoadFlags.Image the Buffer property decodes later from imageDataOffset.
        /// </summary>
        public static PsdImage Load(string fileName, PsdLoadFlags flags = PsdLoadFlags.None)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    PsdImage psdImage = new PsdImage();
                    psdImage.FileName = fileName;

                    int headerSize = psdImage.ReadHeaderSection(stream);
                    // ReadHeaderSection returns 0 for any signature, version, channel count, size
                    // or color mode it rejects, and 26 otherwise.
                    if (headerSize != 26)
                        return null;

                    // Each position taken between calls is the start of the following section,
                    // used later to seek back into the file.
                    psdImage.psdImageHeaderOffset = stream.Position;

                    long colorModeDataSize = psdImage.ReadColorModeDataSection(stream);
                    // Each section reader returns the bytes it consumed including its length
                    // prefix, so a value under the prefix size marks a rejected section.
                    if (colorModeDataSize < 4)
                        return null;

                    psdImage.imageResourcesOffset = stream.Position;

                    long imageResourcesSize = psdImage.ReadImageResourcesSection(stream, flags);
                    if (imageResourcesSize < 4)
                        return null;

                    psdImage.layerMaskOffset = stream.Position;

                    long layerMaskSize = psdImage.ReadLayerAndMaskInformationSection(stream);
                    if (layerMaskSize < 4)
                        return null;

                    psdImage.imageDataOffset = stream.Position;

                    long imageDataSize = psdImage.ReadImageDataSection(stream, flags.HasFlag(PsdLoadFlags.Image));
                    // With Image set the result includes the 2-byte compression field; without it
                    // the reader returns only the bytes left after that field, so a file ending
                    // right there yields 0 and is rejected.
                    if (imageDataSize < 2)
                        return null;

                    return psdImage;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Decoded pixels, filled either by Load with PsdLoadFlags.Image or on the first access to
        /// Buffer.
        /// </summary>
        PsdImageBuffer buffer;
        /// <summary>
        /// Lazily reopens the file and decodes from imageDataOffset, which stays zero until Load
        /// records it, so an instance not built by Load returns null. ReadImageDataSection assigns
        /// buffer before decoding rows, so after an exception mid-decode that buffer stays assigned
        /// and later accesses return it without retrying.
        /// </summary>
        public PsdImageBuffer Buffer
        {
            get
            {
                if (buffer == null && imageDataOffset > 0)
                {
                    try
                    {
                        using (var stream = GetStream())
                        {
                            stream.Seek(imageDataOffset, SeekOrigin.Begin);
                            ReadImageDataSection(stream, true);
                        }
                    }                    
                    catch { }
                }
                return buffer;
            }
        }


        /// <summary>
        /// Replaces Header, then decodes fields at fixed offsets of the 26 bytes; bytes 6 to 11 are
        /// not read. Validation runs after all fields are set, so a rejected header still leaves
        /// its raw values in Header.
        /// </summary>
        public int ReadHeaderSection(Stream stream)
        {
            Header = new PsdHeader();
            var bytes = new byte[26];
            stream.Read(bytes, 0, 26);

            Header.Signature = System.BitConverterBE.ToUInt32(bytes, 0);            // 4
            Header.Version = System.BitConverterBE.ToUInt16(bytes, 4);              // 2
            Header.Channels = System.BitConverterBE.ToUInt16(bytes, 12);            // 2
            Header.Height = System.BitConverterBE.ToUInt32(bytes, 14);              // 4
            Header.Width = System.BitConverterBE.ToUInt32(bytes, 18);               // 4
            Header.Depth = System.BitConverterBE.ToUInt16(bytes, 22);               // 2
            Header.ColorMode = (PsdColorMode)System.BitConverterBE.ToUInt16(bytes, 24); // 2

            if (Header.Signature != 0x38425053) // '8BPS'
                return 0;

            if (Header.Version != 1 && Header.Version != 2)
                return 0;

            if (Header.Channels < 1 || Header.Channels > 56)
                return 0;

            // Version 1 caps each dimension at 30000 and version 2 at 300000; zero is rejected in
            // both.
            if (Header.Height == 0 || Header.Height > (Header.Version == 1 ? 30000 : 300000))
                return 0;

            if (Header.Width == 0 || Header.Width > (Header.Version == 1 ? 30000 : 300000))
                return 0;

            // Rejects the two unused mode values and every value numerically above Lab.
            if (Header.ColorMode == PsdColorMode.Unused1 || Header.ColorMode == PsdColorMode.Unused2 ||
               (int)Header.ColorMode > (int)PsdColorMode.Lab)
                return 0;

            return 26;
        }

        /// <summary>
        /// Reads a 4-byte signed length and returns 0 for a negative length or one longer than the
        /// rest of the stream. Otherwise it reads the block into ColorModeData and returns 4 +
        /// length, so an empty section returns 4, which Load accepts.
        /// </summary>
        public long ReadColorModeDataSection(Stream stream)
        {
            var bytes = new byte[4];
            stream.Read(bytes, 0, 4);
            var length = System.BitConverterBE.ToInt32(bytes, 0);
            if (length < 0 || length > stream.Length - stream.Position)
                return 0;

            switch (Header.ColorMode)
            {
                case PsdColorMode.Indexed:
                    // awaits a colour mode data section that is 768 bytes long,
                    // containing 256-entry R,G,B palette
                    break;

                case PsdColorMode.Duotone:
                    // undocumented: may be present in duotone files
                    break;
            }
            ColorModeData = new PsdColorModeData(length);
            stream.Read(ColorModeData.Data, 0, length);
            return 4 + length;
        }


        /// <summary>
        /// Expects the stream at the start of the resource data with thumbnailOffsetLength already
        /// describing it. The first 28 bytes form the thumbnail header and the remaining Size - 28
        /// bytes go to the WPF decoder; for example Size 1028 leaves 1000 encoded bytes. OnLoad
        /// caching lets the MemoryStream be disposed right away, and Freeze makes the bitmap usable
        /// from other threads. Returns the bytes consumed.
        /// </summary>
        int ReadThumbnail(Stream stream)
        {
            int read = 0;
            int remaining = (int)thumbnailOffsetLength.Size;
            var thumbnailBytes = new byte[28];
            stream.Read(thumbnailBytes, 0, thumbnailBytes.Length);

            read += thumbnailBytes.Length;
            var thumbnailHeader = new PsdThumbnailHeader();
            thumbnailHeader.Format = System.BitConverterBE.ToUInt32(thumbnailBytes, 0);
            thumbnailHeader.Width = System.BitConverterBE.ToUInt32(thumbnailBytes, 4);
            thumbnailHeader.Height = System.BitConverterBE.ToUInt32(thumbnailBytes, 8);
            thumbnailHeader.Stride = System.BitConverterBE.ToUInt32(thumbnailBytes, 12);
            thumbnailHeader.BufferSize = System.BitConverterBE.ToUInt32(thumbnailBytes, 16);
            thumbnailHeader.SizeAfterCompression = System.BitConverterBE.ToUInt32(thumbnailBytes, 20);
            thumbnailHeader.BitsPerPixel = System.BitConverterBE.ToUInt16(thumbnailBytes, 24);
            thumbnailHeader.NumberOfPlanes = System.BitConverterBE.ToUInt16(thumbnailBytes, 26);

            remaining -= 28;

            var data = new byte[remaining];
            if (remaining > 0)
            {
                read += remaining;
                stream.Read(data, 0, data.Length);

                using (var ms = new MemoryStream(data))
                {
                    var thumbnailDecoder = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    _thumbnail = thumbnailDecoder.Frames[0] as BitmapSource;
                    _thumbnail.Freeze();
                }
            }
            return read;
        }

        /// <summary>
        /// Reads a one-byte length and that many ASCII bytes, then pads the total to an even count
        /// by reading one more byte. Example: an empty name is the single length byte 0, so one pad
        /// byte follows and 2 is returned; a 3-character name gives 1 + 3 = 4 with no pad.
        /// </summary>
        public int ReadPascalString(Stream stream, out string value)
        {
            long start = stream.Position;
            int length = stream.ReadByte();
            int read;

            if (length > 0)
            {
                byte[] name = new byte[length];
                stream.Read(name, 0, name.Length);
                value = System.Text.Encoding.ASCII.GetString(name);
            }
            else
            {
                value = string.Empty;
            }

            read = (int)(stream.Position - start);
            if (read % 2 != 0)
            {
                stream.ReadByte();
                ++read;
            }
            return read;
        }


        /// <summary>
        /// Loads the image resources section.
        /// The PSD format reference from Adobe here https://www.adobe.com/devnet-apps/photoshop/fileformatashtml/#50577409_pgfId-1064353
        /// </summary>
        /// <param name="stream">The stream positioned at the start of the section</param>
        /// <param name="flags">Which optional resources to load</param>
        public long ReadImageResourcesSection(Stream stream, PsdLoadFlags flags)
        {
            // Six bytes so one buffer serves both the 4-byte section length and each 6-byte
            // resource prefix.
            byte[] bytes = new byte[6];
            stream.Read(bytes, 0, 4);
            int length = System.BitConverterBE.ToInt32(bytes, 0);
            // An empty section returns 4, which Load accepts, and leaves every resource-derived
            // value at its default.
            if(length == 0)
            {
                return 4;
            }
            if (length < 0 || length > stream.Length - stream.Position)
            {
                return 0;
            }

            // read counts bytes consumed inside the section, so each resource's declared size can
            // be checked against what is left; the loop ends once read reaches length.
            int read = 0;
            while (read < length)
            {
                stream.Read(bytes, 0, 6);
                System.BitConverterBE.ToUInt32(bytes, 0);

                // The identifier sits at bytes 4 and 5 of the six-byte prefix and picks the case
                // below.
                ushort resourceIdentifier = System.BitConverterBE.ToUInt16(bytes, 4);
                
                read += 6;

                // The resource name is skipped, but its padded size is added so read stays in step
                // with the stream.
                read += ReadPascalString(stream, out _);

                stream.Read(bytes, 0, 4);
                read += 4;

                // A stored size above int.MaxValue casts to a negative number, which this check
                // rejects along with sizes larger than the bytes left in the section.
                int dataLength = (int)System.BitConverterBE.ToUInt32(bytes, 0);
                if (dataLength < 0 || dataLength > length - read)
                {
                    return 0;
                }
                if (dataLength != 0)
                {
                    // Each case is expected to move the stream exactly dataLength bytes on,
                    // because read is advanced by dataLength afterward whatever the case consumed.
                    switch (resourceIdentifier)
                    {
                        // With IgnoreColorProfile the profile is seeked past and ProfileBytes
                        // stays null.
                        case 1039: // ICC profile
                            if (!flags.HasFlag(PsdLoadFlags.IgnoreColorProfile))
                            {
                                var profileBytes = new byte[dataLength];
                                stream.Read(profileBytes, 0, profileBytes.Length);
                                ProfileBytes = profileBytes;
                            }
                            else
                                stream.Seek(dataLength, SeekOrigin.Current);
                            break;

                        case 1046: // indexed color table count
                            {
                                var countBytes = new byte[dataLength];
                                stream.Read(countBytes, 0, dataLength);
                                // Only the first two bytes are decoded, as a signed value;
                                // GetImage uses it as the palette size.
                                IndexedColorTableCount = System.BitConverterBE.ToInt16(countBytes, 0);
                            }
                            break;

                        case 1047: // transparency index
                            {
                                var indexBytes = new byte[dataLength];
                                stream.Read(indexBytes, 0, dataLength);
                                // GetImage compares this signed index with each palette position;
                                // the default -1 matches none.
                                TransparencyIndex = System.BitConverterBE.ToInt16(indexBytes, 0);
                            }
                            break;

                        case 1045: // unicode alpha names
                            {
                                byte[] nameBytes = new byte[dataLength];
                                stream.Read(nameBytes, 0, nameBytes.Length);
                                var names = new List<string>();

                                // data is 4-byte character count followed by
                                // UTF-16 characters
                                int i = 0;
                                // Example: a count of 3 followed by six bytes of UTF-16 gives one
                                // name and moves i on by 4 + 6 = 10; trailing NUL characters are
                                // trimmed from each name.
                                while (i < dataLength)
                                {
                                    int count = System.BitConverterBE.ToInt32(nameBytes, i);
                                    i += 4;
                                    count *= 2;     // UTF-16 characters that we have down below.
                                    var name = System.Text.Encoding.BigEndianUnicode.GetString(nameBytes, i, count).TrimEnd('\0');
                                    i += count;
                                    names.Add(name);
                                }
                                
                                UnicodeAlphaNames = names.ToArray();
                            }
                            break;

                        case 1006: // alpha channel names
                            {
                                byte[] nameBytes = new byte[dataLength];
                                stream.Read(nameBytes, 0, nameBytes.Length);
                                var names = new List<string>();

                                // data is a series of pascal strings (1-byte count then characters)
                                int i = 0;
                                // Entries carry no padding here, so a 2-character name advances i
                                // by 3.
                                while (i < dataLength)
                                {
                                    int count = ((int)nameBytes[i++]);
                                    var name = System.Text.Encoding.ASCII.GetString(nameBytes, i, count).TrimEnd('\0');
                                    i += count;
                                    names.Add(name);
                                }

                                AlphaNames = names.ToArray();
                            }
                            break;

                        case 1005: // resolution info
                            {
                                var resolutionInfoBytes = new byte[dataLength];
                                stream.Read(resolutionInfoBytes, 0, dataLength);

                                // The horizontal value occupies bytes 0 to 3 and the vertical
                                // value bytes 8 to 11, each followed by two 16-bit unit codes.
                                ResolutionInfo = new PsdResolutionInfo
                                {
                                    HorizontalResolution = System.BitConverterBE.ToU16Fixed16Number(resolutionInfoBytes, 0),
                                    HorizontalResolutionUnit = (PsdDisplayUnit)((int)System.BitConverterBE.ToInt16(resolutionInfoBytes, 4)),
                                    WidthUnit = (PsdDisplayUnit)((int)System.BitConverterBE.ToInt16(resolutionInfoBytes, 6)),
                                    VerticalResolution = System.BitConverterBE.ToU16Fixed16Number(resolutionInfoBytes, 8),
                                    VerticalResolutionUnit = (PsdDisplayUnit)((int)System.BitConverterBE.ToInt16(resolutionInfoBytes, 12)),
                                    HeightUnit = (PsdDisplayUnit)((int)System.BitConverterBE.ToInt16(resolutionInfoBytes, 14))
                                };
                            }
                            break;

                        case 1041: // untagged profile
                            {
                                // A first data byte of 1 sets UntaggedProfile; any other value
                                // clears it.
                                UntaggedProfile = stream.ReadByte() == 1;
                            }
                            break;

                        case 1036: // thumbnail
                            {
                                // The absolute position of the data is kept so the Thumbnail
                                // property can decode it later even when it is skipped now.
                                thumbnailOffsetLength = new OffsetSize(stream.Position, dataLength);
                                if (flags.HasFlag(PsdLoadFlags.Thumbnail))
                                {
                                    ReadThumbnail(stream);
                                }
                                else
                                {
                                    stream.Seek(dataLength, SeekOrigin.Current);
                                }
                            }
                            break;

                        case 1060: // XMP metadata
                            // The XMP text is decoded as ASCII only when PsdLoadFlags.Metadata is
                            // set.
                            if (flags.HasFlag(PsdLoadFlags.Metadata))
                            {
                                byte[] xmpBytes = new byte[dataLength];
                                stream.Read(xmpBytes, 0, xmpBytes.Length);
                                XMP = Encoding.ASCII.GetString(xmpBytes);
                            }
                            else
                                stream.Seek(dataLength, SeekOrigin.Current);
                            break;

                        default:
                            {
                                // Not implemented ones...
                                stream.Seek(dataLength, SeekOrigin.Current);
                            }
                            break;
                    }
                    // Resource data is padded to an even size, and the pad byte is consumed and
                    // counted; for example 5 data bytes advance read by 6.
                    read += dataLength;

                    // Even
                    if (dataLength % 2 != 0)
                    {
                        stream.ReadByte();
                        ++read;
                    }
                }
            }
            // The result includes the 4-byte length prefix, so a parsed section always reports at
            // least 4 to Load.
            return 4 + length;
        }
        /// <summary>
        /// The length prefix is 8 bytes in version 2 files and 4 bytes in version 1; the body is
        /// skipped by seeking, and the result includes the prefix, so an empty section returns 8 or
        /// 4, both accepted by Load.
        /// </summary>
        public long ReadLayerAndMaskInformationSection(Stream stream)
        {
            if (Header.Version == 2)
            {
                byte[] lengthBytes = new byte[8];
                stream.Read(lengthBytes, 0, 8);
                long length = System.BitConverterBE.ToInt64(lengthBytes, 0);
                LayerAndMaskInformation = new PsdLayerAndMaskInformation(length);
                stream.Seek(length, SeekOrigin.Current);
                return 8 + length;
            }
            else
            {
                byte[] lengthBytes = new byte[4];
                stream.Read(lengthBytes, 0, 4);
                // The 4-byte length is read as signed and widened to long.
                long length = System.BitConverterBE.ToInt32(lengthBytes, 0);
                LayerAndMaskInformation = new PsdLayerAndMaskInformation(length);
                stream.Seek(length, SeekOrigin.Current);
                return 4 + length;
            }
        }

        /// <summary>
        /// Reads the 2-byte compression method and treats everything from there to the end of the
        /// stream as image data. With readImage false it stops and returns that remaining count.
        /// Otherwise it allocates a new buffer from the header's depth, width, height and channels,
        /// stores it in the field and dispatches on the method; an unknown method throws
        /// NotSupportedException, which Load turns into null.
        /// </summary>
        public long ReadImageDataSection(Stream stream, bool readImage = true)
        {
            byte[] bytes = new byte[2];
            stream.Read(bytes, 0, 2);
            var compressionMethod = (PsdCompressionMethod)(int)System.BitConverterBE.ToUInt16(bytes, 0);
            long l = stream.Length - stream.Position;
            if (!readImage)
                return l;

            buffer = new PsdImageBuffer(Header.Depth, (int)Header.Width, (int)Header.Height, Header.Channels, 32, false);

            switch (compressionMethod)
            {
                case PsdCompressionMethod.Raw:
                    ReadRaw(stream, buffer, l);
                    break;
                case PsdCompressionMethod.RLE:
                    ReadRLE(stream, buffer, l);
                    break;
                case PsdCompressionMethod.ZipWithoutPrediction:
                    ReadZipWithoutPrediction(stream, buffer, l);
                    break;
                case PsdCompressionMethod.ZipWithPrediction:
                    ReadZipWithPrediction(stream, buffer, l);
                    break;
                default:
                    throw new NotSupportedException();
            }
            return 2 + l;
        }

        /// <summary>
        /// Fills each row span straight from the stream, all rows of channel 0 before those of
        /// channel 1 and so on, then swaps each row's bytes for 16- and 32-bit depths.
        /// </summary>
        private void ReadRaw(Stream stream, PsdImageBuffer buffer, long length)
        {
            unsafe
            {
                var sizeofType = (Header.Depth + 7) / 8;
                var rowBytes = Header.Width * sizeofType * Header.Channels;
                long read = 0;
                for (int channel = 0; channel < Header.Channels; ++channel)
                {
                    for (int row = 0; row < Header.Height; ++row)
                    {
                        var span = buffer.GetRowSpan(channel, row);
                        var toRead = stream.Read(span);
                        read += toRead;

                        ReverseEndianness(span, Header.Depth);
                    }
                }
            }
        }

        /// <summary>
        /// Begins with a table holding one compressed byte count per scanline, ordered by channel
        /// then row, stored as 16-bit values in version 1 files and 32-bit values in version 2.
        /// Each scanline's compressed bytes go into one scratch array sized for the largest entry,
        /// are unpacked into the row span and byte-swapped. Example: 100 rows and 3 channels give
        /// 300 entries, a 600-byte table in version 1.
        /// </summary>
        private void ReadRLE(Stream stream, PsdImageBuffer buffer, long length)
        {
            var header = Header;
            var scanlines = header.Height * header.Channels;
            uint[] rle_pixel_counts = new uint[scanlines];


            if (header.Version == 1)
            {
                byte[] rleReadBuffer = new byte[(int)scanlines * 2];
                stream.Read(rleReadBuffer, 0, rleReadBuffer.Length);
                unsafe
                {
                    for (int i = 0; i < scanlines; ++i)
                    {
                        rle_pixel_counts[i] = (uint)System.BitConverterBE.ToUInt16(rleReadBuffer, i * 2);
                    }
                }
            }
            else
            {
                byte[] rleReadBuffer = new byte[(int)scanlines * 4];
                stream.Read(rleReadBuffer, 0, rleReadBuffer.Length);

                unsafe
                {
                    for (int i = 0; i < scanlines; ++i)
                    {
                        rle_pixel_counts[i] = System.BitConverterBE.ToUInt32(rleReadBuffer, i * 4);
                    }
                }
            }
            var maxCompressedSize = rle_pixel_counts.Max();
            // A single scanline larger than all remaining data marks the file as corrupt; the
            // InvalidDataException is caught by Load or by the Buffer property.
            if (maxCompressedSize > length)
                throw new InvalidDataException();
            var buff = new byte[maxCompressedSize];

            unsafe
            {
                int scanline = 0;
                for (int channel = 0; channel < Header.Channels; ++channel)
                {
                    for (int row = 0; row < Header.Height; ++row)
                    {
                        int compressedSize = (int)rle_pixel_counts[scanline];
                        stream.Read(buff, 0, compressedSize);
                        var span = buffer.GetRowSpan(channel, row);
                        PackBitsDecode(buff, 0, compressedSize, span);
                        ReverseEndianness(span, Header.Depth);
                        // scanline runs across all channels, so it stays aligned with the table's
                        // channel-then-row order.
                        ++scanline;
                    }
                }
            }
        }
#pragma warning restore CA1416

        // Two indepedant zlib streams (and only one for monochrome resp. CMYK image stored as CYMK and MCYK).
        // https://www.adobe.com/devnet-apps/photoshop/fileformatashtml/#50577409_76292 RLE and ZIP can shall be applied on 1, 8, 16, 32 bit
        // Applied on the file "as-is", so not on the flat version.
        private unsafe void ReadZipWithoutPrediction(Stream stream, PsdImageBuffer buffer, long length)
        {
            // These two bytes are the zlib header, which DeflateStream does not accept, so
            // inflation starts at the raw deflate data.
            stream.ReadByte();
            stream.ReadByte();
            // The stream of the decompressed data, so not "length" available.
            var inflateStream = new DeflateStream(stream, CompressionMode.Decompress);
            // The deflate stream is created without leaveOpen, so disposing it in finally also
            // closes the underlying stream.
            try
            {
                for (int channel = 0; channel < Header.Channels; ++channel)
                {
                    for (int row = 0; row < Header.Height; ++row)
                    {
                        var span = buffer.GetRowSpan(channel, row);
                        int filled = 0;
                        // An inflate read can return fewer bytes than asked, so each row loops
                        // until full; a zero return means the data ran out and the rest of the row
                        // keeps what the buffer already held.
                        while (filled < span.Length)
                        {
                            int n = inflateStream.Read(span.Slice(filled));
                            if (n <= 0)
                                break;
                            filled += n;
                        }
                        ReverseEndianness(span, Header.Depth);
                    }
                }
            }
            finally
            {
                inflateStream?.Dispose();
            }
        }

        /// <summary>
        /// Inflates every row first, then undoes the prediction. For depth 16 each row is
        /// byte-swapped and every sample becomes the running sum of the stored differences, with
        /// ushort arithmetic wrapping at 65536, so deltas 10, 5, 65535 become 10, 15, 14. For depth
        /// 32 the byte-wise sums run across the whole row before its four byte planes are
        /// interleaved back into samples and swapped.
        /// </summary>
        private unsafe void ReadZipWithPrediction(Stream stream, PsdImageBuffer buffer, long length)
        {
            stream.ReadByte();
            stream.ReadByte();
            // The stream of the decompressed data, so not "length" available.
            var inflateStream = new DeflateStream(stream, CompressionMode.Decompress);
            try
            {
                for (int channel = 0; channel < Header.Channels; ++channel)
                {
                    for (int row = 0; row < Header.Height; ++row)
                    {
                        var span = buffer.GetRowSpan(channel, row);
                        // ReadAtLeast keeps reading until the row is full or the data ends, and
                        // does not throw at the end.
                        inflateStream.ReadAtLeast(span, span.Length, throwOnEndOfStream: false);
                    }
                }
            }
            finally
            {
                inflateStream?.Dispose();
            }

            // delta encoded by row (per channel)
            if (Header.Depth == 16)
            {
                for (int channel = 0; channel < Header.Channels; ++channel)
                {
                    for (int row = 0; row < Header.Height; ++row)
                    {
                        // The swap comes before the summation so that each 16-bit delta is added
                        // in the machine's order.
                        var ptr = (ushort*)buffer.BufferAt(channel, row, 0);
                        ReverseEndianness(buffer.GetRowSpan(channel, row), Header.Depth);
                        for (int i = 1; i < Header.Width; ++i)
                        {
                            ptr[i] += ptr[i - 1];
                        }
                    }
                }
            }
            else if (Header.Depth == 32)
            {
                for (int channel = 0; channel < Header.Channels; ++channel)
                {
                    for (int row = 0; row < Header.Height; ++row)
                    {
                        var span = buffer.GetRowSpan(channel, row);
                        for (int i = 1; i < span.Length; ++i)
                        {
                            // Byte sums wrap at 256; for example 200 followed by a delta of 100
                            // gives 44.
                            span[i] += span[i - 1];
                        }
                        var planes = span.ToArray();
                        int width = (int)Header.Width;
                        for (int i = 0; i < width; ++i)
                        {
                            for (int b = 0; b < 4; ++b)
                            {
                                // Example with width 2: planes holds byte 0 of both samples, then
                                // byte 1, byte 2 and byte 3, so sample 1 takes its bytes from
                                // positions 1, 3, 5 and 7.
                                span[i * 4 + b] = planes[b * width + i];
                            }
                        }
                        ReverseEndianness(span, Header.Depth);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps bytes in place: pairs for depth 16, and four-byte groups reversed for depth 32, so
        /// A B C D becomes D C B A; any other depth leaves the span unchanged. The span length is
        /// expected to be a multiple of 2 or 4 respectively.
        /// </summary>
        public void ReverseEndianness(Span<byte> span, int depth)
        {
            if (depth == 16)
            {
                for (int i = 0; i < span.Length; i += 2)
                {
                    byte b = span[i];
                    span[i] = span[i + 1];
                    span[i + 1] = b;
                }
            }
            else if (depth == 32)
            {
                for (int i = 0; i < span.Length; i += 4)
                {
                    byte temp = span[i];
                    byte temp2 = span[i + 1];
                    span[i] = span[i + 3];
                    span[i + 1] = span[i + 2];
                    span[i + 2] = temp2;
                    span[i + 3] = temp;
                }
            }
        }

        /// <summary>
        /// Copies count bytes one at a time; a count of zero or less copies nothing.
        /// </summary>
        private static unsafe void CopyBytes(byte* destination, byte* source, int count)
        {
            while (count-- > 0)
            {
                *destination++ = *source++;
            }
        }

        /// <summary>
        /// Parses only the header, color mode data and image resources, skipping layers and pixels,
        /// and reports width, height and the two resolution values from resource 1005. On any
        /// rejected section or exception every output is zero and false is returned.
        /// </summary>
        internal static bool TryReadInfo(string fileName, out uint width, out uint height, out double horizontalResolution, out double verticalResolution)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var psdImage = new PsdImage();
                    if (psdImage.ReadHeaderSection(stream) != 26 ||
                        psdImage.ReadColorModeDataSection(stream) < 4 ||
                        psdImage.ReadImageResourcesSection(stream, PsdLoadFlags.None) < 4)
                    {
                        width = height = 0;
                        horizontalResolution = verticalResolution = 0;
                        return false;
                    }

                    width = psdImage.Header.Width;
                    height = psdImage.Header.Height;
                    horizontalResolution = psdImage.ResolutionInfo.HorizontalResolution;
                    verticalResolution = psdImage.ResolutionInfo.VerticalResolution;
                    return true;
                }
            }
            catch
            {
                width = height = 0;
                horizontalResolution = verticalResolution = 0;
                return false;
            }
        }


        /// <summary>
        /// XMP packet text from resource 1060, set only when loading with PsdLoadFlags.Metadata.
        /// </summary>
        string xmp;
        public string XMP { get => xmp; internal set => xmp = value; }

        /// <summary>
        /// Raw ICC profile bytes from resource 1039, left null when the resource is absent or
        /// IgnoreColorProfile is set.
        /// </summary>
        byte[] profileBytes;
        public byte[] ProfileBytes { get => profileBytes; internal set => profileBytes = value; }

        /// <summary>
        /// Resource ID 1005
        /// </summary>
        PsdResolutionInfo resolutionInfo;
        public PsdResolutionInfo ResolutionInfo { get => resolutionInfo; internal set => resolutionInfo = value; }

        /// <summary>
        /// Resource ID 1041
        /// </summary>
        public bool UntaggedProfile { get; internal set; }

        /// <summary>
        /// Defaults to 256 entries; resource 1046 replaces it, and GetImage starts its palette
        /// count from this value.
        /// </summary>
        private short indexedColorTableCount = 256;
        public short IndexedColorTableCount { get => indexedColorTableCount; internal set => indexedColorTableCount = value; }

        /// <summary>
        /// -1 means no palette entry is transparent, since palette positions start at 0.
        /// </summary>
        private short transparencyIndex = -1;
        public short TransparencyIndex { get => transparencyIndex; internal set => transparencyIndex = value; }

        /// <summary>
        /// Channel names
        /// </summary>
        private string[] alphaNames;
        /// <summary>
        /// ASCII channel names from resource 1006, null until that resource is read.
        /// </summary>
        public string[] AlphaNames { get => alphaNames; set => alphaNames = value; }

        /// <summary>
        /// Channel names
        /// </summary>
        private string[] unicodeAlphaNames;
        /// <summary>
        /// UTF-16 channel names from resource 1045, null until that resource is read.
        /// </summary>
        public string[] UnicodeAlphaNames { get => unicodeAlphaNames; set => unicodeAlphaNames = value; }

    }
}
