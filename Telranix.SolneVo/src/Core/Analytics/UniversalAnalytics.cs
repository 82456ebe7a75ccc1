using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Telranix.SolneVo.Core.Analytics
{
    /// <summary>
    /// .NET wrapper for the Measurement Protocol
    /// </summary>
    public class UniversalAnalytics : IDisposable
    {
        #region Internal members (private, constants included)

        private readonly HttpClient _httpClient;

        // Internal member for property Url
        private string _url;

        //Internal member for property V
        private string _v;

        // Internal members for property Tid
        private string _tid;

        // Internal members for property Cid
        private string _cid;

        // Internal members for property ScreenResolution
        private string _sr;

        // Internal members for property ViewPort
        private string _vp;

        // Internal members for property DocumentEncoding
        private string _de;

        // Internal members for property UserLanguage
        private string _ul;

        // Internal members for property ApplicationName
        private string _an;

        // Internal members for property ApplicationVersion
        private string _av;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor, creates the HTTP client
        /// </summary>
        public UniversalAnalytics()
        {
            // Initialize client for sending measurements
            _httpClient = new HttpClient();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Should called once at startup, before sending hits
        /// </summary>
        /// <param name="trackingId">Tracking ID / Web Property ID</param>
        /// <param name="clientId">Anonymous Client ID</param>
        /// <param name="osVersion">Model and/or Operating System</param>
        public void Init(string trackingId, string clientId, string osVersion = "")
        {
            // Init user agent to normal value
            string userAgent = "UTracker/1.0";
            if (!string.IsNullOrEmpty(osVersion))
            {
                // With osVersion "Windows 10" the header becomes "UTracker/1.0 (Windows 10)".
                userAgent += " (" + osVersion + ")";
            }
            // Init adds to the default headers and does not replace them, so calling it twice
            // stacks a second User-Agent value on the same client.
            _httpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);

            // Init default values
            url = HttpsUrl;
            // Measurement Protocol version; the only value this class ever sets.
            v = "1";
            de = "UTF-8";
            // Takes the culture of the thread calling Init, for example "en-US"; an invariant
            // culture gives an empty name.
            ul = CultureInfo.CurrentCulture.Name;
            tid = trackingId;
            cid = clientId;
        }

        /// <summary>
        /// Create new client ID
        /// </summary>
        /// <returns></returns>
        public static string GetNewClientId() => Guid.NewGuid().ToString();

        #endregion

        #region Public members (properties)

        // url Property
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }

        // v Property
        public string v
        {
            get { return _v; }
            private set { _v = value; }
        }

        // tid Property
        public string tid
        {
            get { return _tid; }
            private set { _tid = value; }
        }

        // cid Property
        public string cid
        {
            get { return _cid; }
            set { _cid = value; }
        }

        // sr Property
        public string sr
        {
            get { return _sr; }
            set { _sr = value; }
        }

        // vp Property
        public string vp
        {
            get { return _vp; }
            set { _vp = value; }
        }

        // de Property
        public string de
        {
            get { return _de; }
            set { _de = value; }
        }

        // ul Property
        public string ul
        {
            get { return _ul; }
            set { _ul = value; }
        }

        // an Property
        public string an
        {
            get { return _an; }
            set { _an = value; }
        }

        // av Property
        public string av
        {
            get { return _av; }
            set { _av = value; }
        }

        #endregion

        #region Internal methods (private members included)

        // Fill basic parameters of Measurement Protocol
        private Dictionary<string, string> InitParameters()
        {
            // Adding a null value is allowed here, so calling a Track method before Init sends the
            // v, tid and cid keys with empty values rather than failing.
            var content = new Dictionary<string, string>
            {
                { "v", v },
                { "tid", tid },
                { "cid", cid },
                { "de", de },
                { "ul", ul }
            };
            // Optional fields are left out when null or empty so the request never carries blank
            // values for them.
            if (!string.IsNullOrEmpty(sr)) { content.Add("sr", sr); }
            if (!string.IsNullOrEmpty(vp)) { content.Add("vp", vp); }
            if (!string.IsNullOrEmpty(an)) { content.Add("an", an); }
            if (!string.IsNullOrEmpty(av)) { content.Add("av", av); }
            return content;
        }

        // Send hit using Measurement Protocol
        private Task<HttpResponseMessage> SendHit(Dictionary<string, string> parameters)
        {
            // Generate content to send
            var encodedContent = new FormUrlEncodedContent(parameters);

            // Send content
            Task<HttpResponseMessage> responseTask = _httpClient.PostAsync(url, encodedContent);
            // The returned task is never awaited by the Track methods, so the wrapper must catch
            // faults itself; without it a failed post would surface as an unobserved task
            // exception instead of being dropped.
            return HandleResponseError(responseTask);
        }

        // Handle exception event, to not break the application
        private async Task<HttpResponseMessage> HandleResponseError(Task<HttpResponseMessage> original)
        {
            try
            {
                // Network errors, timeouts and a disposed client all end here; the hit is lost and
                // null is returned, so callers must not read the response without a null check.
                return await original;
            }
            catch (Exception) { }
            return null;
        }

        #endregion

        #region Measurement Protocol methods

        /// <summary>
        /// Returns before the hit is delivered; the send runs in the background and its outcome is
        /// discarded.
        /// </summary>
        public void TrackApp(string screen)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            // Each Track method adds "t" after InitParameters; the base set never contains it, so
            // Add cannot hit a duplicate key. Keys added twice would throw ArgumentException.
            parameters.Add("t", "appview");
            parameters.Add("cd", screen);

            // Send hit
            SendHit(parameters);
        }

        public void TrackAppEvent(string screen, string category, string action, string label = null, int? value = null)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            parameters.Add("t", "event");
            if (!string.IsNullOrEmpty(screen)) { parameters.Add("cd", screen); }
            parameters.Add("ec", category);
            parameters.Add("ea", action);
            if (!string.IsNullOrEmpty(label)) { parameters.Add("el", label); }
            // Formatted with the current culture; an int has no decimal separator, so the output
            // is plain digits with an optional minus sign.
            if (value != null) { parameters.Add("ev", value.Value.ToString()); }

            // This catch only covers exceptions thrown synchronously while starting the post, such
            // as a null or malformed url; asynchronous failures are already absorbed by
            // HandleResponseError.
            try
            {
                // Send hit
                SendHit(parameters);
            }
            catch (Exception) { }
        }

        public void TrackAppException(string screen, string description, int isFatal = 0)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            parameters.Add("t", "exception");
            parameters.Add("cd", screen);
            parameters.Add("exd", description);
            // Sent as the digits of the int; 0 means not fatal, any other number is passed through
            // unchanged.
            parameters.Add("exf", isFatal.ToString());

            // Send hit
            SendHit(parameters);
        }

        public void TrackEvent(string category, string action, string label = null, int? value = null)
        {
            // The null screen means no "cd" parameter is added for plain events.
            TrackAppEvent(null, category, action, label, value);
        }

        /// <summary>
        /// This url parameter hides the url property inside the method; the hit still posts to the
        /// property value while "dp" gets the argument.
        /// </summary>
        public void TrackPage(string title, string url)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            parameters.Add("t", "pageview");
            parameters.Add("dt", title);
            parameters.Add("dp", url);

            // Send hit
            SendHit(parameters);
        }

        public void TrackECommerceTransaction(string transactionId, string affiliation, decimal revenue, decimal shipping, decimal tax, string currencyCode)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            parameters.Add("t", "transaction");
            parameters.Add("ti", transactionId);
            if (!string.IsNullOrEmpty(affiliation)) { parameters.Add("ta", affiliation); }
            // A revenue of 12.5m is sent as "12.5" even under a culture such as de-DE that would
            // write "12,5".
            parameters.Add("tr", revenue.ToString(CultureInfo.InvariantCulture)); // Use dot as separator according to specification
            parameters.Add("ts", shipping.ToString(CultureInfo.InvariantCulture)); // Use dot as separator according to specification
            parameters.Add("tt", tax.ToString(CultureInfo.InvariantCulture)); // Use dot as separator according to specification
            if (!string.IsNullOrEmpty(currencyCode)) { parameters.Add("cu", currencyCode); }

            // Send hit
            SendHit(parameters);
        }

        public void TrackECommerceItem(string transactionId, string name, decimal price, int quantity, string code, string category, string currencyCode)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            parameters.Add("t", "item");
            parameters.Add("ti", transactionId);
            parameters.Add("in", name);
            parameters.Add("ip", price.ToString(CultureInfo.InvariantCulture)); // Use dot as separator according to specification
            // int formatting has no separator, so the current culture does not change the digits.
            parameters.Add("iq", quantity.ToString());
            if (!string.IsNullOrEmpty(code)) { parameters.Add("ic", code); }
            if (!string.IsNullOrEmpty(category)) { parameters.Add("iv", category); }
            if (!string.IsNullOrEmpty(currencyCode)) { parameters.Add("cu", currencyCode); }

            // Send hit
            SendHit(parameters);
        }

        public void TrackCampaign(string campaignId, string campaignName, string campaignSource, string campaignMedium, string campaignKeyword, string campaignContent, string documentReferrer = null)
        {
            // Prepare hit parameters
            var parameters = InitParameters();
            // Campaign data rides on an appview hit with the fixed screen name "campaign".
            parameters.Add("t", "appview");
            parameters.Add("cd", "campaign");
            if (!string.IsNullOrEmpty(campaignId)) { parameters.Add("ci", campaignId); }
            if (!string.IsNullOrEmpty(campaignName)) { parameters.Add("cn", campaignName); }
            if (!string.IsNullOrEmpty(campaignSource)) { parameters.Add("cs", campaignSource); }
            if (!string.IsNullOrEmpty(campaignMedium)) { parameters.Add("cm", campaignMedium); }
            if (!string.IsNullOrEmpty(campaignKeyword)) { parameters.Add("ck", campaignKeyword); }
            if (!string.IsNullOrEmpty(campaignContent)) { parameters.Add("cc", campaignContent); }
            if (!string.IsNullOrEmpty(documentReferrer)) { parameters.Add("dr", documentReferrer); }

            // Send hit
            SendHit(parameters);
        }
        #endregion

        #region Public constants

        /// <summary>
        /// Url of the Measurement Protocol, HTTP version
        /// </summary>
        public const string HttpUrl = "http://www.google-analytics.com/collect";

        /// <summary>
        /// Url of the Measurement Protocol, HTTPS version
        /// </summary>
        public const string HttpsUrl = "https://ssl.google-analytics.com/collect";

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // Disposing cancels nothing already queued explicitly; hits still in flight may fail
            // and are swallowed by HandleResponseError.
            _httpClient.Dispose();
        }
        #endregion
    }
}
