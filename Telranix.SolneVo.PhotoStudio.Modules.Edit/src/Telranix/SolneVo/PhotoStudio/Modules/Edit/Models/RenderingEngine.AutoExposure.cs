using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models
{
    /// <summary>
    /// The other half of the engine: the automatic exposure estimate and the thumbnail and
    /// preview bitmaps handed out when a render completes.
    /// </summary>
    public partial class RenderingEngine
    {
        #region Auto Corrections

        /// <summary>
        /// Estimates the auto exposure of the loaded image with exposure fusion as the target, and
        /// keeps the settings and a thumbnail rendered with them. Runs on the loading scheduler.
        /// The working copies are memory bitmaps, so they are held to the engine's maximum memory
        /// bitmap size.
        /// </summary>
        private void EstimateAutoExposure()
        {
            AutoCorrectionHelper.CreateAutoExposureInputs( ImagePyramid[0], _maxMemoryBitmapSize, true, out var gray, out var color, out var grayTarget, out var colorTarget );
            var mask = GetGuidedFilterBitmap( gray );

            var mono = EstimateSettingsMono( gray, mask, grayTarget );
            var exposed = ( IppMemoryBitmap )new AutoExposure( mono.Exposure, mono.Shadows, mono.Highlights ).GetBitmap( color );
            exposed.Freeze();
            var chroma = EstimateSettingsColor( exposed, colorTarget );

            AutoExposureAI = AutoCorrectionHelper.CombineAutoExposure( mono, chroma );

            // The preview shows the estimate on the thumbnail, in the format the chain expects.
            if ( Thumbnail != null )
            {
                var preview = AutoExposureAI.GetBitmap( Thumbnail.EnsureFormat( PixelFormats.Rgba128Float ) );
                preview.Freeze();
                AutoExposureAIPreview = preview;
            }

            exposed.Dispose();
            mask.Dispose();
            gray.Dispose();
            color.Dispose();
            grayTarget.Dispose();
            colorTarget.Dispose();
        }

        #endregion

        #region Render Methods

        /// <summary>
        /// Copies the rendered chains into memory: the preview from the preview level and the
        /// thumbnail from its own render, or, when none was made, reduced from the preview to the
        /// requested thumbnail size. Both carry the size of the full render (crop and frame
        /// included). The copies are split in strips over <paramref name="threadCount"/> threads.
        /// </summary>
        private static void CreateThumbnailAndPreview( BitmapSource thumbnailRender, BitmapSource previewRender, int originalWidth, int originalHeight, out ThumbnailBitmap thumb, out ThumbnailBitmap preview, int threadCount )
        {
            var options = new ParallelOptions { MaxDegreeOfParallelism = Math.Max( 1, threadCount ) };

            preview = previewRender != null ? CopyToThumbnail( previewRender, originalWidth, originalHeight, options ) : null;

            BitmapSource thumbSource = thumbnailRender;
            if ( thumbSource == null && preview != null )
            {
                RequestedThumbnailSize.ComputeSize( originalWidth, originalHeight, out int thumbWidth, out int thumbHeight );
                thumbSource = thumbWidth < preview.PixelWidth || thumbHeight < preview.PixelHeight
                    ? new ResizedBitmap( preview, thumbWidth, thumbHeight, IppiInterpolationType.Super )
                    : preview;
            }
            thumb = thumbSource != null ? CopyToThumbnail( thumbSource, originalWidth, originalHeight, options ) : null;
        }

        private static ThumbnailBitmap CopyToThumbnail( BitmapSource source, int originalWidth, int originalHeight, ParallelOptions options )
        {
            const int stripHeight = 256;
            var result = new ThumbnailBitmap( source.PixelWidth, source.PixelHeight, source.Format, originalWidth, originalHeight );
            result.WritePixelsTiled( source, source.Bounds(), 0, 0, source.PixelWidth, stripHeight, options );
            return result;
        }

        #endregion
    }
}
