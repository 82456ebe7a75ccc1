using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

/// <summary>
/// Describe rotation settings.
/// </summary>
public class CropSettings : CorrectionSettings
{
    #region Ctor

    /// <summary>
    /// CropRect is in fractions of the image size, so (0, 0, 1, 1) keeps the whole image uncropped.
    /// </summary>
    public CropSettings()
    {
        Constrained = true;
        CropRect = new Rect(0, 0, 1, 1);
    }

    #endregion

    #region Properties

    /// <summary>
    /// The rotation angle in degrees.
    /// We use the original image as the reference, the value is in degree.
    /// </summary>
    public double Angle
    {
        get => dAngle;
        set => SetAndRaisePropertyChanged(ref dAngle, value);
    }

    /// <summary>
    /// Constrained starts true both in the field initializer and in the constructor.
    /// </summary>
    public bool Constrained
    {
        get => boolConstrained;
        set => SetAndRaisePropertyChanged(ref boolConstrained, value);
    }

    public Rect CropRect
    {
        get => cropRect;
        set => SetAndRaisePropertyChanged(ref cropRect, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the transform based on rendered values.
    /// </summary>
    public Matrix GetTransform(ref int width, ref int height)
    {
        // When the crop is inactive, width and height are left untouched and the identity matrix
        // is returned.
        if (IsActive)
        {
            // CAUTION the order of the operationsis CRUCIAL
            var rotatetransform = Matrix.Identity;

            // The rotation is about the centre of the current size. For example, a 400x300 image
            // rotates about (200, 150).
            rotatetransform.RotateAt(Angle, width * 0.5f, height * 0.5f);

            // The translation is applied after the rotation, so it moves the already-rotated
            // image. CropRect.X of 0.25 on width 400 shifts it left by 100.
            rotatetransform.Translate(-CropRect.X * width, -CropRect.Y * height);

            var actualCropRect = CropRect;
            // This scales a copy into pixels. The stored CropRect stays fractional.
            actualCropRect.Scale(width, height);

            var cropHelper = new CropHelper(width, height, Angle, actualCropRect, false);

            // The size is replaced by the crop size in rotated-bounds coordinates, so later
            // transforms in the chain see the cropped size.
            width = cropHelper.CropRectInTransformedBoundsCoordinates.Width;
            height = cropHelper.CropRectInTransformedBoundsCoordinates.Height;

            return rotatetransform;
        }

        return Matrix.Identity;
    }

    #endregion

    #region Private fields

    private double dAngle;
    private bool boolConstrained = true;
    private Rect cropRect = new(0, 0, 1, 1);

    #endregion

}
