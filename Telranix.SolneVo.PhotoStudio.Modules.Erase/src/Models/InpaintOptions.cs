using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Settings for one erase fill. Defaults give a patch radius of 2 (5x5 patches), unit weights for
/// every channel and gradient, and 5 EM and 5 PM iterations.
/// </summary>
public class InpaintOptions
{
    /// <summary>
    /// Gets or sets the kernel used to build the Gaussian pyramid.
    /// </summary>
    public InpaintKernel PyramidKernel { get; set; }

    /// <summary>
    /// Gets or sets the method of comparing colors.
    /// </summary>
    /// <remarks>Whether the CIELab or RGB method should be used.</remarks>
    public InpaintColorModel ColorModel { get; set; }

    /// <summary>
    /// Gets or sets the radius of the inpaint patch.
    /// </summary>
    public int PatchRadius { get; set; } = 2;

    /// <summary>
    /// Gets or sets the bounds of sampling area.
    /// </summary>
    public Int32Rect SamplingAreaBounds { get; set; }

    /// <summary>
    /// Gets or sets whether to clear the selection after inpainting is finished.
    /// </summary>
    public bool ClearSelection { get; set; } = true;

    /// <summary>
    /// Gets or sets whether to trim the patches near the image boundary.
    /// </summary>
    public bool TrimPatch { get; set; }

    #region Nearest Neighbor Field Options

    /// <summary>
    /// Gets or sets the importance of red channel in comparing colors.
    /// </summary>
    public int RedWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets the importance of green channel in comparing colors.
    /// </summary>
    public int GreenWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets the importance of blue channel in comparing colors.
    /// </summary>
    public int BlueWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets the weight of gradient in x direction.
    /// </summary>
    public int GradXWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets the weight of gradient in y direction.
    /// </summary>
    public int GradYWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets the weight of normalized gradient in x direction.
    /// </summary>
    public int NormGradXWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets the weight of normalized gradient in y direction.
    /// </summary>
    public int NormGradYWeight { get; set; } = 1;

    /// <summary>
    /// Gets or sets whether to use gradients in computing NNF or plain colors.
    /// </summary>
    public bool UseGradient { get; set; }

    /// <summary>
    /// Gets or sets whether to trim the patch comparison when the threshold exceeds.
    /// </summary>
    public bool PartialComparison { get; set; }

    /// <summary>
    /// Gets or sets whether to use known patches in the initial NNF.
    /// </summary>
    /// <remarks>
    /// If set to <see langword="true"/>, nearest-neighbor matches will be stored
    /// from pyramid subsampling and up-sampling. Enabling this may cause artifacts.
    /// </remarks>
    public bool UseKnownPatches { get; set; } = false;

    #endregion Nearest Neighbor Field Options

    #region Reconstruction Options

    /// <summary>
    /// Gets or sets the method to propagate the information in the known regions to the unknown regions.
    /// </summary>
    public ReconstructMethod ReconstructMethod { get; set; } = ReconstructMethod.WeightedMean;

    /// <summary>
    /// Gets or sets the method used to reconstruct the final result.
    /// </summary>
    public ReconstructMethod FinalReconstructMethod { get; set; }

    #endregion Reconstruction Options

    /// <summary>
    /// Gets or sets the type of candidate matches to consider.
    /// </summary>
    public CanditateType CanditateType { get; set; } = CanditateType.FullyUnoccluded;

    /// <summary>
    /// Gets or sets the number of iterations to use for EM optimization.
    /// </summary>
    public int EMIters { get; set; } = 5;

    /// <summary>
    /// Gets or sets the number of iterations to use for PM optimization.
    /// </summary>
    public int PMIters { get; set; } = 5;

    /// <summary>
    /// Gets or sets the threshold used for checking convergence of iterative Poisson reconstruction.
    /// </summary>
    public double ResidualThreshold { get; set; } = 0.1;

    /// <summary>
    /// Creates an image inpainting option which fills the region using a
    /// simple onion peel passes with the specified <paramref name="radius"/>.
    /// </summary>
    /// <param name="radius">Radius of each pass to use.</param>
    public static InpaintOptions CreateOnionPeel(int radius)
    {
        // Only the patch radius and partial comparison differ from the defaults, so every other
        // setting keeps its default value.
        return new InpaintOptions
        {
            PatchRadius = radius,
            PartialComparison = true
        };
    }
}
