// Stand-in for the Twitter v1.1 API, which can't be reached from here: a small HTTP server on
// 127.0.0.1 that serves account/verify_credentials.json and statuses/update.json for the accounts
// in a file (one "token tokenSecret name pictureUrl" line each, read anew on every request),
// checks each request's OAuth 1.0a HMAC-SHA1 signature against the consumer and the account's
// secrets, answers 401 to a wrong one, and keeps each account's latest status in memory.
// Usage: TwitterStub.exe <prefix, e.g. http://127.0.0.1:8081/> <accounts file> <consumer key> <consumer secret>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace TwitterStub
{
    public static class Program
    {
        private static readonly Dictionary<string, Dictionary<string, object>> latestStatus = new Dictionary<string, Dictionary<string, object>>();

        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Twitter stand-in listening on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int code = 200;
                object answer;
                try
                {
                    answer = Answer(context.Request, args[1], args[2], args[3], ref code);
                }
                catch (Exception ex)
                {
                    code = 500;
                    answer = Error(ex.Message);
                }
                byte[] body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(answer));
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static object Answer(HttpListenerRequest request, string accountsFile, string consumerKey, string consumerSecret, ref int code)
        {
            string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Dictionary<string, string> oauth = (request.Headers["Authorization"] ?? "").Replace("OAuth ", "")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Trim().Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Trim('"')));

            Func<string, string> field = name => oauth.ContainsKey(name) ? oauth[name] : null;
            string[] account = File.ReadAllLines(accountsFile)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(fields => fields.Length == 4 && fields[0] == field("oauth_token"));

            // Only the consumer key, token and signature are checked; oauth_timestamp and
            // oauth_nonce are never looked at, unlike Twitter, which refuses a timestamp far from
            // its clock.
            if (account == null || field("oauth_consumer_key") != consumerKey
                || field("oauth_signature") != Sign(request, form, oauth, consumerSecret, account[1]))
            {
                code = 401;
                return Error("Could not authenticate you.");
            }

            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST" && path.EndsWith("/statuses/update.json"))
            {
                string text = HttpUtility.ParseQueryString(form)["status"];
                if (string.IsNullOrEmpty(text))
                {
                    code = 403;
                    return Error("Missing required parameter: status.");
                }
                latestStatus[account[0]] = new Dictionary<string, object>
                {
                    { "text", text },
                    { "created_at", DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy", CultureInfo.InvariantCulture) }
                };
                return latestStatus[account[0]];
            }
            if (request.HttpMethod == "GET" && path.EndsWith("/account/verify_credentials.json"))
            {
                // The user object carries only these two fields and the status, unlike Twitter's,
                // which carries many more, such as id and name.
                var user = new Dictionary<string, object> { { "screen_name", account[2] }, { "profile_image_url", account[3] } };
                if (latestStatus.ContainsKey(account[0])) user["status"] = latestStatus[account[0]];
                return user;
            }
            code = 404;
            return Error("Sorry, that page does not exist.");
        }

        /// <summary>
        /// The signature that the request should carry: HMAC-SHA1 over method, base URL and the
        /// sorted, encoded oauth, query and form parameters.
        /// </summary>
        private static string Sign(HttpListenerRequest request, string form, Dictionary<string, string> oauth, string consumerSecret, string tokenSecret)
        {
            NameValueCollection all = HttpUtility.ParseQueryString(request.Url.Query);
            all.Add(HttpUtility.ParseQueryString(form));
            foreach (var pair in oauth.Where(p => p.Key.StartsWith("oauth_") && p.Key != "oauth_signature")) all.Add(pair.Key, pair.Value);

            string parameters = string.Join("&", all.AllKeys
                .SelectMany(key => all.GetValues(key).Select(value => Encode(key) + "=" + Encode(value)))
                .OrderBy(p => p, StringComparer.Ordinal));
            string baseUrl = request.Url.GetLeftPart(UriPartial.Path);
            string text = request.HttpMethod + "&" + Encode(baseUrl) + "&" + Encode(parameters);

            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(text)));
            }
        }

        private static string Encode(string value)
        {
            const string unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";
            return string.Concat(Encoding.UTF8.GetBytes(value).Select(b => unreserved.IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));
        }

        private static object Error(string message)
        {
            // Errors carry only a message here; Twitter's error objects also carry a numeric code.
            return new { errors = new[] { new { message } } };
        }
    }
}
