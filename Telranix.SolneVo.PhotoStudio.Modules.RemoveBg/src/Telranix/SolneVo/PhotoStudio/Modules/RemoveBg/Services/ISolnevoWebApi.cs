/*
 * Refit interface whose RemoveBackgroundAsync posts an image stream as the multipart field "image"
 * to /removebg, using a fixed boundary, and returns the response content.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services
{
    public interface ISolnevoWebApi
    {
        [Post("/removebg")]
        [Multipart("----MyGreatBoundary")]
        Task<HttpContent> RemoveBackgroundAsync([AliasAs("image")] Stream image);
    }
}
