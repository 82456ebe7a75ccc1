/*
 * Finds faces and eyes in WPF bitmaps with two Haar cascade detectors, whose XML files are located
 * once, when the type is first used. CreateAsync loads both cascades on a background task and
 * passes them to the private constructor; a cascade that fails to load leaves its detector null.
 * Each detect call checks the pixel format and gets a pixel buffer for the search area, either
 * straight from the bitmap or from an IppImage copy. It then runs the matching detector on a
 * background task and shifts each hit back into whole-image coordinates. Disposal releases both
 * detectors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging
{
   public sealed class FaceDetector : DisposableObject, IFaceDetector
   {
      #region file names

      private static readonly string _faceCascadeFileName;
      private static readonly string _eyeCascadeFileName;

      /// <summary>
      /// Probes three places in order: the executable's folder, then its Assets subfolder, then
      /// Resources. The first existing file wins, and null means no match was found.
      /// </summary>
      private static string GetFilename( string filename )
      {
         string directory = Path.GetDirectoryName( Process.GetCurrentProcess().MainModule.FileName );

         string fullPath = Path.Combine( directory, filename );

         if ( File.Exists( fullPath ) )
            return fullPath;

         fullPath = Path.Combine( directory, "Assets", filename );

         if ( File.Exists( fullPath ) )
            return fullPath;

         fullPath = Path.Combine( directory, "Resources", filename );

         if ( File.Exists( fullPath ) )
            return fullPath;

         return null;
      }

      /// <summary>
      /// Runs once per process, so the stored paths reflect the files that existed at first use; a
      /// file added later is not picked up.
      /// </summary>
      static FaceDetector()
      {
         _faceCascadeFileName = GetFilename( "haarcascade_frontalface_default.xml" );
         _eyeCascadeFileName = GetFilename( "haarcascade_eye.xml" );
      }

      #endregion file names

      #region Detector Members

      private HaarDetector _faceDetector;
      private HaarDetector _eyeDetector;

      /// <summary>
      /// Faces need 10 neighbouring hits but eyes only 4. Either detector may be null when its
      /// cascade failed to load.
      /// </summary>
      private FaceDetector( HaarDetector faceDetector, HaarDetector eyeDetector )
      {
         ScaleFactor = 1.1;
         MinFaceNeighbors = 10;
         MinEyeNeighbors = 4;

         _faceDetector = faceDetector;
         _eyeDetector = eyeDetector;
      }

      /// <summary>
      /// Nulling each field after disposal means a second call disposes nothing twice, and the
      /// null-conditional calls cover detectors that never loaded.
      /// </summary>
      protected override void DisposeUnmanagedResources()
      {
         base.DisposeUnmanagedResources();

         _faceDetector?.Dispose();
         _faceDetector = null;

         _eyeDetector?.Dispose();
         _eyeDetector = null;
      }

      /// <summary>
      /// Only the face cascade is checked, so a missing eye cascade still reports support.
      /// File.Exists is checked again on each read in case the file has gone since startup.
      /// </summary>
      public static bool IsSupported
      {
         get
         {
            return !string.IsNullOrEmpty( _faceCascadeFileName )
               && File.Exists( _faceCascadeFileName );
         }
      }

      public Int32Size MaxDetectableFaceSize { get; set; }

      public Int32Size MinDetectableFaceSize { get; set; }

      public double ScaleFactor { get; set; }

      public int MinFaceNeighbors { get; set; }

      public int MinEyeNeighbors { get; set; }

      public int Flags { get; set; }

      public Int32Size MinDetectableEyeSize { get; set; }

      public Int32Size MaxDetectableEyeSize { get; set; }

      #endregion Detector Members 

      #region async create

      /// <summary>
      /// A failed Init gives a null detector rather than an exception, so the returned object may
      /// be unable to detect faces, eyes or both.
      /// </summary>
      public static async Task<FaceDetector> CreateAsync()
      {
         return await Task.Factory.StartNew( () =>
         {
            var faceDetector = new HaarDetector();
            if ( !faceDetector.Init( _faceCascadeFileName ) )
            {
               faceDetector.Dispose();
               faceDetector = null;
            }

            var eyeDetector = new HaarDetector();
            if ( !eyeDetector.Init( _eyeCascadeFileName ) )
            {
               eyeDetector.Dispose();
               eyeDetector = null;
            }

            return new FaceDetector( faceDetector, eyeDetector );
         } );
      }

      #endregion async create 

      #region async detect faces

      /// <summary>
      /// Returns a new array on each call, so a caller changing it cannot change what
      /// IsPixelFormatSupported accepts.
      /// </summary>
      public static PixelFormat[] GetSupportedPixelFormats()
      {
         return new[] {
            PixelFormats.Gray8,
            PixelFormats.Rgb24,
         };
      }

      public static bool IsPixelFormatSupported( PixelFormat pixelFormat )
      {
         return GetSupportedPixelFormats().Contains( pixelFormat );
      }

      /// <summary>
      /// Searches the whole image, from (0,0) to its pixel width and height.
      /// </summary>
      public async Task<DetectedFace[]> DetectFacesAsync( BitmapSource image )
      {
         return await DetectFacesAsync( image, new Int32Rect( 0, 0, image.PixelWidth, image.PixelHeight ) );
      }

      public async Task<DetectedEye[]> DetectEyesAsync( BitmapSource image )
      {
         return await DetectEyesAsync( image, new Int32Rect( 0, 0, image.PixelWidth, image.PixelHeight ) );
      }

      public async Task<DetectedFace[]> DetectFacesAsync( BitmapSource image, Int32Rect searchArea )
      {
         if ( !IsPixelFormatSupported( image.Format ) )
            throw new NotSupportedException( "PixelFormat not supported!" );

         // When TryGetBuffer cannot supply the area's pixels, they are copied into an IppImage,
         // which the using block disposes after detection; a null resource is simply skipped.
         using ( var faceImage = image.TryGetBuffer( searchArea, out var facePixelBuffer, out var faceBufferStride ) ? null : new IppImage( image, searchArea ) )
         {
            if ( faceImage != null )
            {
               facePixelBuffer = faceImage.Buffer;
               faceBufferStride = faceImage.Stride;
            }

            // The buffer starts at the search area, so the detector gets a rectangle at (0,0) of
            // the area's size, and each hit is moved by the area's X and Y. Example: area at
            // (100,50) and a hit at (10,20) gives a face at (110,70).
            var headRectangles = await Task.Factory.StartNew( () => _faceDetector.DetectMultiScale(
              facePixelBuffer,
              faceBufferStride,
              CV.CV_MAKETYPE( CV.CV_8U, image.ChannelCount() ),
              new Int32Rect( 0, 0, searchArea.Width, searchArea.Height ),
              ScaleFactor,
              MinFaceNeighbors,
              Flags,
              MinDetectableFaceSize.Width,
              MinDetectableFaceSize.Height,
              MaxDetectableFaceSize.Width,
              MaxDetectableFaceSize.Height
            ).Select( f => new DetectedFace( f.Offset( searchArea.X, searchArea.Y ) ) ).ToArray() );

            return headRectangles;
         }
      }

      /// <summary>
      /// Same steps as face detection, with the eye detector and eye settings. Awaiting inside the
      /// using block keeps a copied buffer alive until detection finishes.
      /// </summary>
      public async Task<DetectedEye[]> DetectEyesAsync( BitmapSource image, Int32Rect searchArea )
      {
         if ( !IsPixelFormatSupported( image.Format ) )
            throw new NotSupportedException( "PixelFormat not supported!" );

         using ( var eyeImage = image.TryGetBuffer( searchArea, out var eyePixelBuffer, out var eyeBufferStride ) ? null : new IppImage( image, searchArea ) )
         {
            if ( eyeImage != null )
            {
               eyePixelBuffer = eyeImage.Buffer;
               eyeBufferStride = eyeImage.Stride;
            }

            var eyesRectangles = await Task.Factory.StartNew( () => _eyeDetector.DetectMultiScale(
               eyePixelBuffer,
               eyeBufferStride,
               CV.CV_MAKETYPE( CV.CV_8U, image.ChannelCount() ),
               new Int32Rect( 0, 0, searchArea.Width, searchArea.Height ),
               ScaleFactor,
               MinEyeNeighbors,
               Flags,
               MinDetectableEyeSize.Width,
               MinDetectableEyeSize.Height,
               MaxDetectableEyeSize.Width,
               MaxDetectableEyeSize.Height
            ).Select( f => new DetectedEye( f.Offset( searchArea.X, searchArea.Y ) ) ).ToArray() );

            return eyesRectangles;
         }
      }

      #endregion async detect faces 
   }
}
