/*
 * Signs and sends Twitter API requests with OAuth 1.0a for one token pair. oAuthWebRequest draws a
 * fresh nonce and timestamp and has Signature build the base string from the same OAuth parameters
 * plus the URL's query and the form body. It then writes those parameters and the signature into
 * the Authorization header. Token and TokenSecret must be set before a call. The consumer key and
 * secret are read when the object is created, and the API URL when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace SPTwitterAuthSPSVB2013.classes
{
    /// <summary>
    /// Makes OAuth 1.0a (HMAC-SHA1) signed calls to the Twitter API for one user's token pair.
    /// The consumer key and secret and the API address come from the appSettings
    /// TwitterConsumerKey, TwitterConsumerSecret and TwitterApiUrl.
    /// </summary>
    public class oAuthTwitter
    {
        public enum Method { GET, POST }

        /// <summary>
        /// Read once per AppDomain. The fallback applies only when the appSetting is absent, and
        /// the value must end with a slash because the endpoint paths are appended directly.
        /// </summary>
        private static readonly string API_URL = ConfigurationManager.AppSettings["TwitterApiUrl"] ?? "https://api.twitter.com/1.1/";

        /// <summary>
        /// Built from API_URL when the object is created; these are public fields, so a caller may
        /// point them at another address.
        /// </summary>
        public string TWITTER_UPDATE = API_URL + "statuses/update.json";
        public string TWITTER_VERIFY = API_URL + "account/verify_credentials.json";

        /// <summary>
        /// Null when the key is absent; UrlEncode then treats it as empty, both in the header and
        /// in the signing key.
        /// </summary>
        public string ConsumerKey = ConfigurationManager.AppSettings["TwitterConsumerKey"];
        public string ConsumerSecret = ConfigurationManager.AppSettings["TwitterConsumerSecret"];
        public string Token { get; set; }
        public string TokenSecret { get; set; }

        /// <summary>
        /// Sends the signed request, with postData as the form body of a POST, and returns the
        /// response body; a refused call throws the WebException that reports it.
        /// </summary>
        public string oAuthWebRequest(Method method, string url, string postData)
        {
            // Thirty-two hex digits with no dashes, so the nonce needs no encoding and differs on
            // each call.
            string nonce = Guid.NewGuid().ToString("N");
            // Whole seconds since the Unix epoch; the cast truncates, so 1.9 seconds past a given
            // second gives that second.
            string timeStamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method.ToString();
            // The signature is computed first, over the same nonce and timestamp. The header then
            // lists the six OAuth parameters plus oauth_signature, each value percent-encoded and
            // quoted, joined by a comma and a space.
            request.Headers[HttpRequestHeader.Authorization] = "OAuth " + string.Join(", ",
                OAuthParameters(nonce, timeStamp, Signature(method, url, postData, nonce, timeStamp))
                    .Select(p => p.Key + "=\"" + UrlEncode(p.Value) + "\""));

            // The body is written only for POST, but Signature signs postData for either method,
            // so a GET must get null or empty postData or its signature covers pairs the request
            // never sends.
            if (method == Method.POST)
            {
                // postData is sent as given, so it must already be form-encoded; Signature decodes
                // it to sign the raw values. A null postData makes GetBytes throw.
                byte[] body = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            // GetResponse throws WebException for an error status such as 401, so the caller gets
            // an exception rather than the error body.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The oauth_signature of a request: HMAC-SHA1 over the signature base string of the
        /// method, the URL without its query, and the OAuth, query and body parameters.
        /// </summary>
        public string Signature(Method method, string url, string postData, string nonce, string timeStamp)
        {
            // A relative or malformed url makes the Uri constructor throw before anything is sent.
            Uri uri = new Uri(url);
            // Passing null leaves oauth_signature out, since the base string must not contain it.
            // Pairs are sorted ordinally on their encoded "key=value" form, so every oauth_ pair
            // comes before a status=... pair.
            var parameters = OAuthParameters(nonce, timeStamp, null)
                .Concat(FormParameters(uri.Query.TrimStart('?')))
                .Concat(FormParameters(postData))
                .Select(p => UrlEncode(p.Key) + "=" + UrlEncode(p.Value))
                .OrderBy(p => p, StringComparer.Ordinal);

            string baseString = method + "&" + UrlEncode(uri.Scheme + "://" + uri.Authority + uri.AbsolutePath) + "&" + UrlEncode(string.Join("&", parameters));

            // The key is the encoded consumer secret and token secret joined by '&'; a null secret
            // counts as empty, so a key can end in a bare '&'.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(UrlEncode(ConsumerSecret) + "&" + UrlEncode(TokenSecret))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
        }

        /// <summary>
        /// Percent-encodes every character but the unreserved ones (RFC 3986), as OAuth requires.
        /// </summary>
        public string UrlEncode(string value)
        {
            StringBuilder encoded = new StringBuilder();
            // Works on UTF-8 bytes, so a non-ASCII character becomes several escapes, e.g. é gives
            // %C3%A9, and X2 writes them with upper-case hex.
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                // A byte above 127 cast to char falls outside every accepted range, so it is
                // always escaped.
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                    encoded.Append(c);
                else
                    encoded.Append('%').Append(b.ToString("X2"));
            }
            return encoded.ToString();
        }

        /// <summary>
        /// The order here sets only the header order; Signature sorts the pairs itself.
        /// </summary>
        private List<KeyValuePair<string, string>> OAuthParameters(string nonce, string timeStamp, string signature)
        {
            var parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("oauth_consumer_key", ConsumerKey),
                new KeyValuePair<string, string>("oauth_nonce", nonce),
                new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"),
                new KeyValuePair<string, string>("oauth_timestamp", timeStamp),
                new KeyValuePair<string, string>("oauth_token", Token),
                new KeyValuePair<string, string>("oauth_version", "1.0")
            };
            if (signature != null) parameters.Add(new KeyValuePair<string, string>("oauth_signature", signature));
            return parameters;
        }

        /// <summary>
        /// Splits "a=1&amp;b" into (a, 1) and (b, ""). Empty pieces from "&amp;&amp;" are dropped,
        /// and only the first '=' splits a pair, so "a=b=c" gives (a, "b=c").
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> FormParameters(string form)
        {
            return (form ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(pair => new KeyValuePair<string, string>(Uri.UnescapeDataString(pair[0]), pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : ""));
        }
    }
}
