// Stands in for the Facebook C# SDK (Graph API client), which is not served here. Only the members
// OneFix calls. No request is made: PostAsync completes with an error, so callers take their
// failure path.
using System;

namespace Facebook
{
    public class FacebookApiEventArgs : EventArgs
    {
        public FacebookApiEventArgs(Exception exception, bool cancelled, object userState)
        {
            Exception = exception;
            Cancelled = cancelled;
            UserState = userState;
        }

        public Exception Exception { get; }
        public bool Cancelled { get; }
        public object UserState { get; }
    }

    public class FacebookClient
    {
        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }
        public string AppId { get; set; }

        public event EventHandler<FacebookApiEventArgs> PostCompleted;

        public void PostAsync(string path, object parameters)
        {
            PostCompleted?.Invoke(this, new FacebookApiEventArgs(
                new NotSupportedException("The Facebook service is not available in this build."), false, null));
        }
    }
}
