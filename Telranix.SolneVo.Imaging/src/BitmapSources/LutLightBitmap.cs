/*
 * Loads four lookup-table images from embedded resources into shared static fields and keeps four
 * per-instance light amounts on a masked bitmap. The static constructor decodes each resource's
 * first frame into an IppImage, so the tables exist before any instance is built. The instance
 * side stores the amounts as floats and reports an exposure local adjustment where the mask is not
 * identity.
 */
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LutLightBitmap : MaskedBitmapEx
    {
        /// <summary>
        /// These are manifest resource names in this assembly, so they must match the embedded
        /// resource names exactly.
        /// </summary>
        private static readonly string ShadowsLutName = "Telranix.SolneVo.Imaging.Luts.shadows-1+1.tif";
        private static readonly string HighlightsLutName = "Telranix.SolneVo.Imaging.Luts.highlights-1+1.tif";
        private static readonly string BlacksLutName = "Telranix.SolneVo.Imaging.Luts.blacks-1+1.tif";
        private static readonly string WhitesLutName = "Telranix.SolneVo.Imaging.Luts.whites-1+1.tif";

        static LutLightBitmap()
        {
            if (s_lutShadows == null)
            {
                var assm = typeof(LutLightBitmap).Assembly;

                using (var s = assm.GetManifestResourceStream(ShadowsLutName))
                {
                    // PreservePixelFormat keeps the format stored in the file rather than
                    // converting it, and only the first frame is read.
                    var d = BitmapDecoder.Create(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                    // The whole frame, given by its own bounds, becomes the table image.
                    s_lutShadows = IppImage.Create(d.Frames[0], d.Frames[0].Bounds());
                }

                using (var s = assm.GetManifestResourceStream(HighlightsLutName))
                {
                    var d = BitmapDecoder.Create(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                    s_lutHighlights = IppImage.Create(d.Frames[0], d.Frames[0].Bounds());
                }

                using (var s = assm.GetManifestResourceStream(BlacksLutName))
                {
                    var d = BitmapDecoder.Create(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                    s_lutBlacks = IppImage.Create(d.Frames[0], d.Frames[0].Bounds());
                }
                using (var s = assm.GetManifestResourceStream(WhitesLutName))
                {
                    var d = BitmapDecoder.Create(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                    s_lutWhites = IppImage.Create(d.Frames[0], d.Frames[0].Bounds());
                }
            }

        }


        /// <summary>
        /// These fields are public and shared by every instance; the static constructor fills them
        /// once, before the type is first used.
        /// </summary>
        public static IppImage s_lutShadows;
        public static IppImage s_lutHighlights;
        public static IppImage s_lutBlacks;
        public static IppImage s_lutWhites;



        /// <summary>
        /// Each amount is narrowed from double to float and kept for the life of the instance.
        /// </summary>
        public LutLightBitmap(BitmapSource source, double highlights, double shadows, double whites, double blacks)
          : base(source)
        {
            _highlights = (float)highlights;
            _shadows = (float)shadows;
            _whites = (float)whites;
            _blacks = (float)blacks;

        }



        float _highlights;
        float _shadows;
        float _whites;
        float _blacks;


        /// <summary>
        /// With no MaskHelper, the null-conditional gives null, and null == false is false, so the
        /// list is empty; otherwise there is one Exposure entry covering sourceRect when the
        /// exposure mask is not identity.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> result = new List<LocalAdjustment>();
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Exposure) == false)
                result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Exposure });
            return result;
        }
    }
}
