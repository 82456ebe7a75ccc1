/*
 * Finds and loads colour profiles from a colour directory, which is the given path or, when none
 * is given, the one that ColorInterop.WindowsApi reports. GuessColorContext maps an in-memory
 * ColorContext back to a file by comparing raw profile bytes. GetColorContextes and
 * GetColorProfiles list .icc and .icm files. Any file that fails to load is skipped silently, so
 * each method returns whatever subset loads. The instance keeps no state beyond the two directory
 * paths set at construction.
 */
using Telranix.SolneVo.Imaging.Crop;
using System;
using System.Collections.Generic;
using System.Colorimetry;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.ColorProfiles
{
    public class ColorProfileLibrary
    {
        private string myColorDirectory;
        private string myCommonDocumentsDir;

        /// <summary>
        /// A null or empty argument falls back to the colour directory that ColorInterop.WindowsApi
        /// reports; the second field always holds the directory of the entry assembly's file.
        /// </summary>
        public ColorProfileLibrary(string colorDirectory = null)
        {
            myColorDirectory = string.IsNullOrEmpty(colorDirectory) ? ColorInterop.WindowsApi.GetColorDirectory() : colorDirectory;
            myCommonDocumentsDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Returns the path of the first file, in Directory.GetFiles order, whose profile bytes
        /// equal ctx's byte for byte, or null if none match. Unlike the listing methods, it does
        /// not filter by extension; files that cannot be opened as a ColorContext are skipped by
        /// the catch.
        /// </summary>
        public string GuessColorContext(ColorContext ctx)
        {
            var refBytes = ctx.GetProfileBytes();
            foreach (var file in Directory.GetFiles(myColorDirectory))
            {
                try
                {
                    var fileContext = new ColorContext(new Uri(file));
                    var bytes = fileContext.GetProfileBytes();
                    if (bytes.Length == refBytes.Length)
                    {
                        bool bad = false;
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            if (bytes[i] != refBytes[i])
                            {
                                bad = true;
                                break;
                            }
                        }

                        if (!bad)
                        {
                            return file;
                        }
                    }

                }
                catch (Exception)
                {
                    continue;
                }
            }

            return null;
        }

        public IEnumerable<ColorContext> GetColorContextes()
        {
            // The match runs against the full path and needs at least one non-whitespace character
            // just before a case-insensitive .icc or .icm ending. "sRGB Color Space Profile.icm"
            // matches on "Profile.icm", but "x .icm" fails because of the space.
            var regex = new Regex(@"([^\s]+(\.(?i)(icc|icm))$)");
            var result = new List<ColorContext>();
            foreach (var file in Directory.GetFiles(myColorDirectory))
            {
                if (!regex.IsMatch(file))
                    continue;
                try
                {
                    var ctx = new ColorContext(new Uri(file));
                    result.Add(ctx);
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps only profiles that parse, have the requested device class and use the rgbData
        /// colour space; a file that cannot be parsed is skipped.
        /// </summary>
        public List<ICCProfile> GetColorProfiles(DeviceClassEnum deviceClass = DeviceClassEnum.DisplayDevice)
        {
            var regex = new Regex(@"([^\s]+(\.(?i)(icc|icm))$)");
            var result = new List<ICCProfile>();
            foreach (var file in Directory.GetFiles(myColorDirectory))
            {
                if (!regex.IsMatch(file))
                    continue;
                try
                {
                    var profile = new ICCProfile(file);
                    if (profile.DeviceClass == deviceClass && profile.ColorSpace == ColorSpaceSignature.rgbData)
                    {
                        result.Add(profile);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return result;
        }

        public string ColorDirectory => myColorDirectory;
        /// <summary>
        /// sRGB is looked up in the colour directory, while the two paths below it point into the
        /// entry assembly's directory.
        /// </summary>
        public string sRGBProfilePath => Path.Combine(myColorDirectory, "sRGB Color Space Profile.icm");
        public string AdobeRGB1998ProfilePath => Path.Combine(myCommonDocumentsDir, "AdobeRGB1998.icc");
        public string ProPhotoProfilePath => Path.Combine(myCommonDocumentsDir, "ProPhoto.icm");
    }
}
