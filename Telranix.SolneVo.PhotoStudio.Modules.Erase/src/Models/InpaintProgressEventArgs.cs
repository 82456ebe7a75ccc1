using System;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Raised while inpainting runs. A handler can show Result and set Cancel to ask the fill to stop
/// early.
/// </summary>
public class InpaintProgressEventArgs : EventArgs
{
    /// <summary>
    /// Fixed at construction. Only Result and Cancel can be changed by a handler.
    /// </summary>
    private readonly int percentComplete;

    /// <summary>
    /// Gets the percent complete, where 100 means every pixel has been filled.
    /// </summary>
    public int Progress
    {
        get { return percentComplete; }
    }

    /// <summary>
    /// Gets the progressive computation result as an RGBA image. The image should only be viewed, not saved.
    /// </summary>
    public IppImage Result { get; set; }

    /// <summary>
    /// Gets or sets whether to stop the processing ASAP.
    /// </summary>
    public bool Cancel { get; set; }

    /// <summary>
    /// Internal so that only the inpainting code raises progress with a percent value.
    /// </summary>
    internal InpaintProgressEventArgs(int percentComplete, IppImage result)
    {
        this.percentComplete = percentComplete;
        Result = result;
    }
}
