/*
 * Builds command-line switch text from optional conversion settings, and exposes a native
 * dng_validate_main entry point along with a flag saying whether dng_validate.exe is present.
 * dng_convert_params holds nullable settings, and its ToString turns each one that is set into a
 * switch. DNG finds out once, at type initialization, whether the executable sits in the
 * application directory.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Schema;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    public class dng_convert_params
    {
        public bool? Verbose { get; set; }
        public bool? FourColorBayer { get; set; }
        public bool? SixteenBits { get; set; }
        public int? MosaicPlane { get; set; }
        public uint? PreferredSize { get; set; }
        public uint? MinimumSize { get; set; }
        public uint? MaximumSize { get; set; }
        public uint? ProxyDNGSize { get; set; }
        public dng_color_space_enum? FinalSpace { get; set; }
        public uint? FinalPixelType { get; set; }
        public string DumpStage1 { get; set; }
        public string DumpStage2 { get; set; }
        public string DumpStage3 { get; set; }
        public string DumpTIF { get; set; }
        public string DumpDNG { get; set; }

        /// <summary>
        /// Each switch is followed by one space, so the text ends in a space and is empty when
        /// nothing is set. Nullable flags count only when true, so null and false both leave them
        /// out. Example: Verbose=true and PreferredSize=1024 give "-v -size 1024 ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (Verbose == true)
            {
                sb.Append("-v ");
            }

            if (FourColorBayer == true)
            {
                sb.Append("-b4 ");
            }

            if (SixteenBits == true)
            {
                sb.Append("-16 ");
            }

            if (MosaicPlane != null)
            {
                sb.Append($"-s {MosaicPlane.Value} ");
            }

            if (PreferredSize != null)
            {
                sb.Append($"-size {PreferredSize.Value} ");
            }

            if (MinimumSize != null)
            {
                sb.Append($"-min {MinimumSize.Value} ");
            }

            if (MaximumSize != null)
            {
                sb.Append($"-max {MaximumSize.Value} ");
            }

            if (ProxyDNGSize != null)
            {
                sb.Append($"-proxy {ProxyDNGSize.Value} ");
            }

            if (FinalSpace != null)
            {
                // The color space is written as its enum's integer value, joined directly to -cs
                // with no space between.
                sb.Append($"-cs{(int)FinalSpace.Value} ");
            }

            if (!string.IsNullOrEmpty(DumpStage1))
            {
                // Dump paths are wrapped in double quotes so a path containing spaces stays a
                // single argument.
                sb.Append($"-1 \"{DumpStage1}\" ");
            }

            if (!string.IsNullOrEmpty(DumpStage2))
            {
                sb.Append($"-2 \"{DumpStage2}\" ");
            }

            if (!string.IsNullOrEmpty(DumpStage3))
            {
                sb.Append($"-3 \"{DumpStage3}\" ");
            }

            if (!string.IsNullOrEmpty(DumpTIF))
            {
                sb.Append($"-tif \"{DumpTIF}\" ");
            }

            if (!string.IsNullOrEmpty(DumpDNG))
            {
                sb.Append($"-dng \"{DumpDNG}\" ");
            }

            return sb.ToString();
        }
    }

    public static class DNG
    {
        /// <summary>
        /// Static field initializers run before this body, so _dng_validate is already built when
        /// the existence check runs. The check happens once per process, and the property setter
        /// can overwrite its result later.
        /// </summary>
        static DNG()
        {
            IsDNGValidatePresent = File.Exists(_dng_validate);
        }

        private static string _dng_validate = Path.Combine(DirectoryHelper.AppDirectory, "dng_validate.exe");
        private static bool _isDNGValidatePresent;
        
        public static bool IsDNGValidatePresent { get => _isDNGValidatePresent; set => _isDNGValidatePresent = value; }

        /// <summary>
        /// argc is passed separately from argv, so callers should keep it equal to the array's
        /// length.
        /// </summary>
        [DllImport("SolneVo.Imaging.DNG.dll")]
        public static extern dng_error_code dng_validate_main(int argc, string[] argv);
    }
}
