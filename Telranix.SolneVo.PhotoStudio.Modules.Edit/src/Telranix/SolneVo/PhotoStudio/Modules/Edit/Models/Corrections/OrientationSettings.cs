/*
 * Stores a RotateFlipType orientation, which is written to JSON by enum name, and turns it into a
 * matrix for rendering. GetTransform asks RotateFlipHelper for the matrix at the current size and,
 * when the orientation turns the image, swaps the ref width and height so the caller continues
 * with the rotated dimensions.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Drawing;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class OrientationSettings : CorrectionSettings
{
    #region Properties

    [JsonConverter(typeof(StringEnumConverter))]
    public RotateFlipType RotateFlip 
    {
        get => m_orientation;
        set => SetAndRaisePropertyChanged(ref m_orientation, value);
    }
  
    public override bool IsIdentity => RotateFlip == RotateFlipType.RotateNoneFlipNone;

    [JsonIgnore]
    public bool IsTurned => IsActive && Imaging.BitmapSources.RotateFlipHelper.IsTurned(RotateFlip);

    #endregion

    #region Methods

    /// <summary>
    /// Gets the transform based on rendered values.
    /// </summary>
    public Matrix GetTransform(ref int width, ref int height)
    {
        if (IsActive)
        {
            var transform = Imaging.BitmapSources.RotateFlipHelper.GetTransform(RotateFlip, width, height);

            // The swap happens after the matrix is built from the pre-rotation size, so a turned
            // 4000×3000 image comes out as 3000×4000.
            if (IsTurned)
            {
                // swap width and height
                int w = width;
                width = height;
                height = w;
            }

            return transform;
        }

        return Matrix.Identity;
    }

    #endregion

    #region Private fields

    private RotateFlipType m_orientation;

    #endregion

}
