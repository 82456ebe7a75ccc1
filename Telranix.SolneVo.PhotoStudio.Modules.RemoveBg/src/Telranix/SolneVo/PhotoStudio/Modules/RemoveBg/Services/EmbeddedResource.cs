/*
 * Plain holder pairing a resource's name, path and extension with a stream, all nullable.
 */
using System.IO;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class EmbeddedResource
{
    public string? Name { get; set; }

    public string? Path { get; set; }

    public string? Extension { get; set; }

    public Stream? Stream { get; set; }
}
