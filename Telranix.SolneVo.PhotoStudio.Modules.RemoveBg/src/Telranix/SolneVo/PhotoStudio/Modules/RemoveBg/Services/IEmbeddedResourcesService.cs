/*
 * Contract for reading resources embedded in an assembly, either as a stream, as text, as text
 * found by file name, or as a whole directory of EmbeddedResource entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IEmbeddedResourcesService
{
    /// <summary>
    /// Every method's assembly argument is optional and is null when the caller omits it.
    /// </summary>
    Stream ReadStream(string resourcePath, Assembly assemblyWithResource = null);
    string ReadText(string resourcePath, Assembly assemblyWithResource = null);
    string ReadTextByFileName(string fileName, Assembly assemblyWithResource = null);
    IEnumerable<EmbeddedResource> ReadDirectory(string directoryName, Assembly assemblyWithResource = null);
}
