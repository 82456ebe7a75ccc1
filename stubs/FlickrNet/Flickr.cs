// Stands in for the FlickrNet library (Flickr API client), which is not served here. Only the
// members OneFix calls. No request is made: every call answers with an error result, so callers
// take their failure path.
using System;
using System.IO;

namespace FlickrNet
{
    public enum ContentType
    {
        None = 0,
        Photo = 1,
        Screenshot = 2,
        Other = 3
    }

    public enum SafetyLevel
    {
        None = 0,
        Safe = 1,
        Moderate = 2,
        Restricted = 3
    }

    public enum HiddenFromSearch
    {
        None = 0,
        Visible = 1,
        Hidden = 2
    }

    /// <summary>
    /// Outcome of an asynchronous call: the result, or the error that stopped it.
    /// </summary>
    public class FlickrResult<T>
    {
        public bool HasError => Error != null;
        public Exception Error { get; set; }
        public T Result { get; set; }
    }

    public class PhotoInfo
    {
        public string PhotoId { get; set; }
        public string WebUrl { get; set; }
    }

    public class Flickr
    {
        public Flickr(string apiKey, string sharedSecret, string token)
        {
            ApiKey = apiKey;
            ApiSecret = sharedSecret;
            OAuthAccessToken = token;
        }

        public string ApiKey { get; }
        public string ApiSecret { get; }
        public string OAuthAccessToken { get; set; }
        public string OAuthAccessTokenSecret { get; set; }

        public void UploadPictureAsync(Stream stream, string fileName, string title, string description, string tags,
            bool isPublic, bool isFamily, bool isFriend, ContentType contentType, SafetyLevel safetyLevel,
            HiddenFromSearch hiddenFromSearch, Action<FlickrResult<string>> callback)
        {
            callback?.Invoke(new FlickrResult<string> { Error = NotAvailable() });
        }

        public void PhotosGetInfoAsync(string photoId, Action<FlickrResult<PhotoInfo>> callback)
        {
            callback?.Invoke(new FlickrResult<PhotoInfo> { Error = NotAvailable() });
        }

        private static Exception NotAvailable()
        {
            return new NotSupportedException("The Flickr service is not available in this build.");
        }
    }
}
