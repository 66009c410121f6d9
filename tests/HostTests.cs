using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Drives the web parts through the example host that example/start runs on 127.0.0.1
    /// (HOST_URL, by default http://127.0.0.1:8080/), as a user does in a browser.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// Resolved three folders up from the test binaries; the host must read this same folder
        /// for the appended lines and database rows to reach it.
        /// </summary>
        private static readonly string AppData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../example/App_Data"));
        /// <summary>
        /// Every user that NewUser creates gets this password.
        /// </summary>
        private const string Password = "Secret#123";

        [Fact]
        public void LoginPartSignsInAUserInTwoSteps()
        {
            string user = NewUser();
            var browser = new Browser();

            browser.Get("Login.aspx");
            Assert.Contains("Enter your credentials below to login.", browser.Page);
            // A username of only whitespace is expected to count as empty.
            browser.Post("login$txtUsername", " ", "login$txtPassword", "", "login$btnSubmit", "Login");
            Assert.Contains("Please enter a username and password.", browser.Page);
            browser.Post("login$txtUsername", user, "login$txtPassword", "wrong#123", "login$btnSubmit", "Login");
            Assert.Contains("Invalid username or password.", browser.Page);
            browser.Post("login$txtUsername", user, "login$txtPassword", Password, "login$btnSubmit", "Login");
            // Correct credentials do not sign the user in yet: a second step requires the
            // not-enemy checkbox, and confirming without ticking it is refused.
            Assert.Contains("Please confirm you are not the enemy.", browser.Page);
            browser.Post("login$btnConfirm", "Confirm");
            Assert.Contains("Please confirm you are not \"The Enemy\".", browser.Page);
            browser.Post("login$chkNotEnemy", "on", "login$btnConfirm", "Confirm");

            // Signed in and sent on to the default page, where the role provider answers.
            Assert.EndsWith("/Default.aspx", browser.Url.AbsolutePath);
            Assert.Contains("You are not in DynamicAdmins.", browser.Page);
            // The admin row is added straight to the database, and the next request must see it
            // without signing in again.
            Execute(Path.Combine(AppData, "CustomDbUsers.sqlite"), "INSERT INTO CustomDbUsersList (username, isadmin) VALUES ('" + user + "', 1)");
            Assert.Contains("You are in DynamicAdmins.", browser.Get("Default.aspx"));
            Assert.Contains("You are already logged in.", browser.Get("Login.aspx"));
        }

        [Fact]
        public void TwitterPartShowsTheAccountOnlyForGoodStoredTokens()
        {
            string withTokens = NewUser(), wrongSecret = NewUser(), noTokens = NewUser();
            StoreTokens(withTokens, "secret-" + withTokens);
            StoreTokens(wrongSecret, "not-the-secret");

            string page = SignIn(withTokens).Get("Default.aspx");
            // The picture URL comes from the fourth field of the account line that StoreTokens
            // wrote.
            Assert.Contains("<img src=\"http://127.0.0.1/" + withTokens + ".png\" />", page);
            Assert.Contains("div-twitter-container", page);

            page = SignIn(wrongSecret).Get("Default.aspx");
            // The text of the WebException is expected on the page, and the account block is left
            // out.
            Assert.Contains("(401) Unauthorized", page);
            Assert.DoesNotContain("div-twitter-container", page);

            page = SignIn(noTokens).Get("Default.aspx");
            Assert.DoesNotContain("div-twitter-container", page);
            // A user with no stored tokens gets an empty red paragraph instead of an error text.
            Assert.Matches("<p style=\"color: red;\">\\s*</p>", page);
        }

        [Fact]
        public void TwitterPartPostsTheTextAsTheLatestStatus()
        {
            string user = NewUser();
            StoreTokens(user, "secret-" + user);
            Browser browser = SignIn(user);
            browser.Get("Default.aspx");

            // The ampersand checks that the text survives form encoding, signing and posting, and
            // that the page shows it HTML-encoded as &amp;.
            foreach (string text in new[] { "first post & more", "second post" })
            {
                // An image button posts its click as name.x and name.y coordinates, which is how
                // ASP.NET tells that it was clicked.
                browser.Post("twitter$txtNewTweet", text, "twitter$imgbtnNewTweet.x", "1", "twitter$imgbtnNewTweet.y", "1");
                Assert.Contains("<h1>" + WebUtility.HtmlEncode(text) + "</h1>", browser.Page);
                // The second line must have Twitter's created_at shape: three-letter day and
                // month, a two-digit day, hh:mm:ss, +0000 and a four-digit year.
                Assert.Matches("<h1>" + Regex.Escape(WebUtility.HtmlEncode(text)) + "</h1>\\s*<h2>\\w{3} \\w{3} \\d\\d [0-9:]{8} \\+0000 \\d{4}</h2>", browser.Get("Default.aspx"));
            }

            // Empty text posts nothing: the latest status stays the second post.
            browser.Post("twitter$txtNewTweet", " ", "twitter$imgbtnNewTweet.x", "1", "twitter$imgbtnNewTweet.y", "1");
            Assert.Contains("<h1>second post</h1>", browser.Get("Default.aspx"));
        }

        private static string NewUser()
        {
            // Twelve hex digits keep names unique across runs that share one database and one
            // property file, and keep them lower case.
            string user = "user" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var browser = new Browser();
            browser.Get("AddUser.aspx");
            // The ctl03 and CustomNavigationTemplateContainerID0 names are the wizard's generated
            // control names and must match the page's markup.
            browser.Post("createUser$ctl03$UserName", user, "createUser$ctl03$Password", Password, "createUser$ctl03$ConfirmPassword", Password,
                "createUser$ctl03$Email", user + "@example.org", "createUser$ctl03$Question", "Colour?", "createUser$ctl03$Answer", "blue",
                "createUser$CustomNavigationTemplateContainerID0$StepNextButtonButton", "Create User");
            Assert.Contains("Your account has been successfully created.", browser.Page);
            return user;
        }

        private static Browser SignIn(string user)
        {
            var browser = new Browser();
            browser.Get("Login.aspx");
            browser.Post("login$txtUsername", user, "login$txtPassword", Password, "login$btnSubmit", "Login");
            // Posts the checkbox and confirmation directly, without the checks made in
            // LoginPartSignsInAUserInTwoSteps.
            browser.Post("login$chkNotEnemy", "on", "login$btnConfirm", "Confirm");
            return browser;
        }

        /// <summary>
        /// Gives the stand-in an account for the user, and stores the user's token in the root
        /// web's property bag with the secret given.
        /// </summary>
        private static void StoreTokens(string user, string tokenSecret)
        {
            // Each line reads "token secret name pictureUrl", and the secret is always "secret-"
            // plus the user, whatever tokenSecret is.
            File.AppendAllText(Path.Combine(AppData, "TwitterAccounts.txt"), "token-" + user + " secret-" + user + " " + user + " http://127.0.0.1/" + user + ".png\n");
            // The key is GenUtil's prefix plus the lower-cased login name; generated names are
            // already lower case, so the key matches.
            File.AppendAllText(Path.Combine(AppData, "RootWebProperties.txt"), "SPTwitterAuthSPSVB2013_" + user + "={\"Token\":\"token-" + user + "\",\"TokenSecret\":\"" + tokenSecret + "\"}\n");
        }

        internal static void Execute(string database, string sql)
        {
            // Needs the Mono.Data.Sqlite provider registered with DbProviderFactories.
            using (DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + database;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private class Browser
        {
            /// <summary>
            /// Each Browser has its own CookieContainer, so each instance is a separate session
            /// with its own forms login cookie.
            /// </summary>
            private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            {
                // Relative paths given to Get resolve against this base, which therefore needs its
                // trailing slash.
                BaseAddress = new Uri(Environment.GetEnvironmentVariable("HOST_URL") ?? "http://127.0.0.1:8080/")
            };

            public string Page { get; private set; }
            public Uri Url { get; private set; }

            public string Get(string path)
            {
                return Read(client.GetAsync(path).Result);
            }

            /// <summary>
            /// Posts the page's form back with its hidden fields and the fields given (name, value, ...).
            /// </summary>
            public string Post(params string[] fields)
            {
                // The regex matches hidden inputs only with name, id and value in that order.
                // Visible fields such as text boxes must be passed in fields, and a repeated
                // hidden name makes ToDictionary throw.
                var form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
                // Given fields override hidden ones of the same name; they must come in name-value
                // pairs, or fields[i + 1] runs past the end.
                for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
                string body = string.Join("&", form.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value)));
                // Posts back to the URL of the last response, which after a redirect is the final
                // page.
                return Read(client.PostAsync(Url, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result);
            }

            private string Read(HttpResponseMessage response)
            {
                // RequestUri here is the address after redirects, e.g. Default.aspx once a login
                // has completed.
                Url = response.RequestMessage.RequestUri;
                Page = response.Content.ReadAsStringAsync().Result;
                // Any non-success status fails the test and shows the page body as the message.
                Assert.True(response.IsSuccessStatusCode, Page);
                return Page;
            }
        }
    }
}
