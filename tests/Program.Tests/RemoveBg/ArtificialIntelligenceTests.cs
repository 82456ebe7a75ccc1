/*
 * Tests pick between the local and web mask services by a file in a temporary models folder, and
 * check the request the Refit client sends by putting a recording handler where the network would
 * be. Each test instance gets its own folder name from a GUID, and Dispose deletes it, so no test
 * sees another's files. The factory tests compare by reference against the two service instances
 * held in fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Xunit;

namespace Program.Tests.RemoveBg
{
    // The subject mask comes from the local model when removebg.model is installed, else from the
    // web API, a Refit client posting the photo as a multipart upload.
    public class ArtificialIntelligenceTests : IDisposable
    {
        /// <summary>
        /// The folder is only named here, not created, so a test that never creates it starts with
        /// no models folder at all.
        /// </summary>
        private readonly string _models = Path.Combine(Path.GetTempPath(), "removebg-models-" + Guid.NewGuid().ToString("N"));
        private readonly ArtificialIntelligenceService _local = new ArtificialIntelligenceService();
        /// <summary>
        /// This instance is only compared by reference in these tests.
        /// </summary>
        private readonly WebArtificialIntelligenceService _web = new WebArtificialIntelligenceService(null);

        public void Dispose()
        {
            // Tests that never create the folder leave nothing to delete; the recursive delete
            // also removes any model files written inside.
            if (Directory.Exists(_models))
            {
                Directory.Delete(_models, true);
            }
        }

        private IArtificialIntelligenceService Chosen()
        {
            // Builds a fresh factory on each call, pointed at this test's folder, and returns
            // whichever service it picks.
            return new ArtificialIntelligenceFactory(_local, _web, new ArtificialIntelligenceSettings { ModelsDirectoryPath = _models }).GetService();
        }

        [Fact]
        public void TheInstalledModelIsUsed()
        {
            Directory.CreateDirectory(_models);
            // One byte is enough: only the file's presence under this exact name matters.
            File.WriteAllBytes(Path.Combine(_models, "removebg.model"), new byte[] { 1 });

            Assert.Same(_local, Chosen());
        }

        [Fact]
        public void WithoutTheModelTheWebServiceIsUsed()
        {
            // This first check runs before the models folder exists.
            Assert.Same(_web, Chosen());

            // A models folder holding other files only.
            Directory.CreateDirectory(Path.Combine(_models, "old"));
            // A removebg.model one level down, in a subfolder, does not count as installed.
            File.WriteAllBytes(Path.Combine(_models, "old", "removebg.model"), new byte[] { 1 });
            // A model file under another name does not count either, so the web service is still
            // chosen.
            File.WriteAllBytes(Path.Combine(_models, "sky.model"), new byte[] { 1 });

            Assert.Same(_web, Chosen());
        }

        // Answers in place of the server and notes the request before the client disposes it.
        private sealed class RecordingHandler : HttpMessageHandler
        {
            public HttpMethod Method;
            public string Path;
            public string Boundary;
            public string PartName;
            public byte[] Upload;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The cast throws, failing the test, if the client sent anything but a multipart
                // body.
                var content = (MultipartFormDataContent)request.Content;
                Method = request.Method;
                Path = request.RequestUri.AbsolutePath;
                // Single throws unless there is exactly one boundary parameter; its value can
                // arrive quoted, so the quotes are trimmed before comparing.
                Boundary = content.Headers.ContentType.Parameters.Single(p => p.Name == "boundary").Value.Trim('"');
                // Single also requires the upload to hold exactly one part.
                PartName = content.Single().Headers.ContentDisposition.Name.Trim('"');
                Upload = await content.Single().ReadAsByteArrayAsync();
                // Fixed reply bytes 7, 8, 9 let the test check that the answer reaches the caller
                // unchanged.
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 7, 8, 9 }) };
            }
        }

        [Fact]
        public async Task TheWebApiPostsThePhotoAsTheImagePart()
        {
            // The client as the module registers it, on its default base address.
            var handler = new RecordingHandler();
            // Only the path is checked below, so the base address just has to be a valid absolute
            // URI.
            var api = RestService.For<ISolnevoWebApi>(new HttpClient(handler) { BaseAddress = new Uri(new ArtificialIntelligenceSettings().WebApiBaseAddress) });

            var answer = await api.RemoveBackgroundAsync(new MemoryStream(new byte[] { 1, 2, 3 }));

            Assert.Equal(HttpMethod.Post, handler.Method);
            Assert.Equal("/removebg", handler.Path);
            // A constant boundary means the multipart request is not built with a random one.
            Assert.Equal("----MyGreatBoundary", handler.Boundary);
            Assert.Equal("image", handler.PartName);
            Assert.Equal(new byte[] { 1, 2, 3 }, handler.Upload);
            Assert.Equal(new byte[] { 7, 8, 9 }, await answer.ReadAsByteArrayAsync());
        }
    }
}
