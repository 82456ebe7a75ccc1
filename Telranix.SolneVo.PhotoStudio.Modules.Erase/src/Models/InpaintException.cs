/*
 * Signals an inpainting failure, carrying a message and optionally the exception that caused it.
 */
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public class InpaintException : Exception
{
    public InpaintException(string message) : base(message) { }

    public InpaintException(string message, Exception innerException) : base(message, innerException) { }
}
