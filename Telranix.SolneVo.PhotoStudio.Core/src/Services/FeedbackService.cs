/*
 * Posts user feedback to a remote endpoint as multipart form data, optionally with an image file
 * attached. The constructor picks the production or stage URL from the application mode read
 * through the registry service. Send checks its input, builds a JSON part with the feature type,
 * quality, email and message, and returns true only when the server answers with a success status.
 * Any exception is swallowed and reported as false.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Telranix.SolneVo.Core.Services;
using Newtonsoft.Json.Linq;

namespace Telranix.SolneVo.PhotoStudio.Core.Services;

public class FeedbackService
{
    private readonly string _feedbackApiUrl;

    public FeedbackService(IWinOsRegistryService registryService)
    {
        _feedbackApiUrl = "https://api-online.feedback-vendor.example/api/storage/file/feedback";
        if (registryService.GetSolneVoApplicationMode() == ApplicationMode.Stage)
        {
            _feedbackApiUrl = "https://stage-api.feedback-vendor.example/api/storage/file/feedback";
        }
    }

    public async Task<bool> Send(string imagePath, bool isSendImage, int featureType, int featureQuality, string email,
        string message)
    {
        FileInfo fileInfo = null;
        if (isSendImage && !string.IsNullOrWhiteSpace(imagePath) && File.Exists(imagePath))
        {
            fileInfo = new FileInfo(imagePath);
        }

        // An email is required, plus either an attached image or a non-blank message; for example,
        // isSendImage false with a blank message returns false without sending any request.
        if (string.IsNullOrWhiteSpace(email) || (fileInfo is null && string.IsNullOrWhiteSpace(message)))
        {
            return false;
        }

        try
        {
            using var client = new HttpClient();
            var payload = new JObject
            {
                ["featureQuality"] = featureQuality,
                ["featureType"] = featureType
            };
            if (!string.IsNullOrWhiteSpace(email))
            {
                payload["email"] = email;
            }

            if (!string.IsNullOrWhiteSpace(message))
            {
                payload["message"] = message;
            }

            var requestContent = new MultipartFormDataContent();
            requestContent.Add(new StringContent(payload.ToString()));
            HttpResponseMessage response;
            if (fileInfo is not null)
            {
                // The stream is declared inside this branch so it stays open until the awaited
                // request below has read it, which is why the send call is repeated in both
                // branches.
                using var fileStream = fileInfo.OpenRead();
                requestContent.Add(new StreamContent(fileStream), "file", fileInfo.Name);
                response =
                    await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, _feedbackApiUrl)
                    {
                        Content = requestContent
                    });
            }
            else
            {
                response =
                    await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, _feedbackApiUrl)
                    {
                        Content = requestContent
                    });
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
        }
        catch
        {
        }

        return false;
    }
}
