/*
 * Reads resources embedded in an assembly, by default the assembly holding this service.
 * ReadStream is the base: ReadText wraps its stream in a reader, ReadTextByFileName finds a full
 * resource name and then calls ReadText, and ReadDirectory builds EmbeddedResource items whose
 * streams come from ReadStream. Missing resources give null rather than an exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class EmbeddedResourcesService : IEmbeddedResourcesService
    {
        public Stream ReadStream(string resourcePath, Assembly assemblyWithResource = null)
        {
            if (assemblyWithResource == null)
            {
                assemblyWithResource = Assembly.GetExecutingAssembly();
            }

            // Manifest resource names use dots as separators, so a path such as Folder\File.txt is
            // looked up as Folder.File.txt and must otherwise match the full name.
            var path = resourcePath.Replace("\\", ".");

            return assemblyWithResource.GetManifestResourceStream(path);
        }

        public string ReadText(string resourcePath, Assembly assemblyWithResource = null)
        {
            if (assemblyWithResource == null)
            {
                assemblyWithResource = Assembly.GetExecutingAssembly();
            }

            // A null stream means no resource has that name, so null is returned. The reader
            // disposes the stream when it is done.
            using (var stream = ReadStream(resourcePath, assemblyWithResource))
            {
                if (stream == null)
                {
                    return null;
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public string ReadTextByFileName(string fileName, Assembly assemblyWithResource = null)
        {
            if (assemblyWithResource == null)
            {
                assemblyWithResource = Assembly.GetExecutingAssembly();
            }

            // Takes the first name in manifest order whose part before the last extension ends
            // with fileName. For example, "App.Res.config.json" becomes "App.Res.config" and
            // matches "config", but so would "appconfig".
            var resourceName = assemblyWithResource
                .GetManifestResourceNames()
                .FirstOrDefault(x => Path.GetFileNameWithoutExtension(x).EndsWith(fileName));

            if (!string.IsNullOrEmpty(resourceName))
            {
                return ReadText(resourceName, assemblyWithResource);
            }

            return null;
        }

        /// <summary>
        /// Runs lazily as an iterator, so each stream is opened only when its item is enumerated,
        /// and the caller must dispose it.
        /// </summary>
        public IEnumerable<EmbeddedResource> ReadDirectory(string directoryName, Assembly assemblyWithResource = null)
        {
            if (assemblyWithResource == null)
            {
                assemblyWithResource = Assembly.GetExecutingAssembly();
            }

            var resources = assemblyWithResource.GetManifestResourceNames();

            for (var i = 0; i < resources.Length; i++)
            {
                var resource = resources[i];
                var extension = Path.GetExtension(resource);
                // Trace for "App.Res.Icons.save.png": the extension is ".png", the name is "save",
                // and the path becomes "App\Res\Icons\", so the directory is "App\Res\Icons".
                var name = resource.Replace(extension, "").Split('.').LastOrDefault();
                var path = resource.Replace(name + extension, "").Replace('.', '\\');
                var directory = Path.GetDirectoryName(path);
                // The directory is matched by suffix, so "Icons" also matches a folder named
                // "LargeIcons".
                if (directory == null || !directory.EndsWith(directoryName))
                {
                    continue;
                }

                yield return new EmbeddedResource
                {
                    Name = name,
                    Path = path,
                    Extension = extension,
                    Stream = ReadStream(resource, assemblyWithResource)
                };
            }
        }
    }
}
