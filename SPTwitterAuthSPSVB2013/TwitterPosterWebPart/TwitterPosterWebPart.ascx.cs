/*
 * A SharePoint web part that lets the current user post a status update to Twitter with OAuth
 * tokens stored in the root web's property bag, and shows their profile picture and latest post.
 * OnInit builds the control tree in code: a hidden placeholder holding styles, a jQuery fallback,
 * a text box and image button inside a panel, and three display literals, followed by a status
 * literal. On the first, non-postback request GetTwitterData reads the user's stored token, calls
 * the verify endpoint, fills the literals, and the placeholder is shown only if that returns data.
 * Clicking the button reads the token again without the verify call, posts the text, and then
 * shows it with the server time and a fading notice. Exceptions are logged, and GetTwitterData and
 * the click handler also put the HTML-encoded message in litStatus.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

using SPTwitterAuthSPSVB2013.classes;

namespace SPTwitterAuthSPSVB2013.TwitterPosterWebPart
{
    /// <summary>
    /// ToolboxItem(false) keeps this web part out of the Visual Studio toolbox at design time.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class TwitterPosterWebPart : WebPart {
        
        #region Global Vars
        /// <summary>
        /// Flags passed to GetTwitterData that choose whether it also calls the verify endpoint and
        /// fills the display literals, or only deserializes the stored token.
        /// </summary>
        private const bool DO_API_CALL = true;
        private const bool DO_NOT_API_CALL = false;
        #endregion

        #region Boilerplate init props
        
        /// <summary>
        /// These control references are assigned only by the matching __BuildControl methods, so
        /// they stay null until InitializeControl runs in OnInit.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox txtNewTweet;
        
        protected global::System.Web.UI.WebControls.ImageButton imgbtnNewTweet;
        
        protected global::System.Web.UI.WebControls.Panel Panel1;
        
        /// <summary>
        /// The three literals are filled by GetTwitterData(DO_API_CALL) on first load and again by
        /// the click handler after a post; litTwitPic receives an img tag as raw HTML.
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal litTwitPic;
        
        protected global::System.Web.UI.WebControls.Literal litTwitQuote;
        
        protected global::System.Web.UI.WebControls.Literal litTwitTime;
        
        protected global::System.Web.UI.WebControls.PlaceHolder phBody;
        
        /// <summary>
        /// litStatus sits outside phBody, so error text can show even when the placeholder stays
        /// hidden.
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal litStatus;
        

        /// <summary>
        /// Converts the web part to its TemplateControl property, mapping a null reference to null.
        /// </summary>
        public static implicit operator global::System.Web.UI.TemplateControl(TwitterPosterWebPart target) {
            return ((target == null) ? null : target.TemplateControl);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.TextBox __BuildControltxtNewTweet() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            this.txtNewTweet = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ID = "txtNewTweet";
            @__ctrl.CssClass = "form_tb";
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.ImageButton __BuildControlimgbtnNewTweet() {
            global::System.Web.UI.WebControls.ImageButton @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.ImageButton();
            this.imgbtnNewTweet = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ID = "imgbtnNewTweet";
            // Server-relative path under _layouts/15, the SharePoint 2013 layouts folder.
            @__ctrl.ImageUrl = "/_layouts/15/SPTwitterAuthSPSVB2013/Resources/twitter_button.gif";
            @__ctrl.CssClass = "form_ibtn";
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.Panel __BuildControlPanel1() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Panel();
            this.Panel1 = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ID = "Panel1";
            // DefaultButton makes Enter in the text box submit through the image button and so
            // raise imgbtnNewTweet_Click; the value must match the ID set in
            // __BuildControlimgbtnNewTweet.
            @__ctrl.DefaultButton = "imgbtnNewTweet";
            @__ctrl.CssClass = "div-panel";
            // AddParsedSubObject appends children in call order, so the literal markup and
            // controls interleave as written, putting the text box and the button in separate
            // cells of one table row.
            System.Web.UI.IParserAccessor @__parser = @__ctrl;
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
                <table cellpadding=""0"" cellspacing=""0"" border=""0"">
                    <tr>
                        <td>
                            "));
            @__parser.AddParsedSubObject(this.__BuildControltxtNewTweet());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
                        </td>
                        <td>
                            "));
            @__parser.AddParsedSubObject(this.__BuildControlimgbtnNewTweet());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
                        </td>
                    </tr>
                </table>
            "));
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.Literal __BuildControllitTwitPic() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.litTwitPic = @__ctrl;
            @__ctrl.ID = "litTwitPic";
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.Literal __BuildControllitTwitQuote() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.litTwitQuote = @__ctrl;
            @__ctrl.ID = "litTwitQuote";
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.Literal __BuildControllitTwitTime() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.litTwitTime = @__ctrl;
            @__ctrl.ID = "litTwitTime";
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.PlaceHolder __BuildControlphBody() {
            global::System.Web.UI.WebControls.PlaceHolder @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.PlaceHolder();
            this.phBody = @__ctrl;
            @__ctrl.ID = "phBody";
            // phBody starts hidden; Page_Load sets it visible only on a first request where
            // GetTwitterData returns data.
            @__ctrl.Visible = false;
            System.Web.UI.IParserAccessor @__parser = @__ctrl;
            // The script loads the local jQuery copy only when window.jQuery is undefined, and
            // \x3C keeps the inner closing script tag from ending the outer one; the click
            // handler's fade script needs $ from here. div-twitter-done starts with display none
            // until that script fades it in.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

    <script type=""text/javascript"">window.jQuery || document.write('<script src=""_layouts/15/SPTwitterAuthSPSVB2013/resources/jquery-1.7.2.min.js"">\x3C/script>')</script>

    <style type=""text/css"">

        #div-twitter-container {
            background-image: url(/_layouts/15/SPTwitterAuthSPSVB2013/Resources/twitterbg.gif);
            background-position: center center;
            background-repeat: no-repeat;
            width: 580px;
            height: 245px;
            font-family: Trebuchet MS, Verdana, Arial !important;
            font-size: 13px !important;
            color: White;
            padding: 0;
            margin: 0;
        }

        #div-twitter-container table, #div-twitter-container table tr, #div-twitter-container table td {
            margin: 0;
            padding: 0;
        }
        #div-twitter-container table td {
            vertical-align: middle;
            font-family: Trebuchet MS, Verdana, Arial !important;
            font-size: 13px !important;
        }

        #div-twitter-container h3 {
            font-weight: bold;
            font-size: 20px;
            padding: 22px 0 22px 90px;
            margin: 0;
            color: White !important;
        }

        #div-twitter-container div {
            padding: 0 0 15px 28px;
            margin: 0;
            font-family: Trebuchet MS, Verdana, Arial !important;
            font-size: 13px !important;
        }
        #div-twitter-container .div-panel {
            padding: 0;
            margin: 0;
        }

        #div-twitter-container .form_tb {
            padding: 7px;
            border: solid 1px #aaa;
            font-family: Trebuchet MS, Verdana, Arial;
            font-size: 13px;
            width: 400px;
        }

        #div-twitter-container .form_ibtn {
            border: 0;
            margin: 0 5px;
        }

        #td-twitter-pic img {
            width: 60px;
            border: solid 1px #aaa;
        }

        #td-twitter-tweet {
            margin: 0; padding: 0;
        }
        #td-twitter-tweet h1 {
            margin: 0; padding: 2px 0 2px 8px;
            font-size: 15px !important;
            font-weight: normal;
            color: white !important;
        }
        #td-twitter-tweet h2 {
            margin: 0; padding: 2px 0 2px 8px;
            font-style: italic;
            font-size: 12px !important;
            font-weight: normal;
            color: white !important;
        }

        div#div-twitter-container div#div-twitter-done {
            float: right;
            display: none;
            background-color: Yellow;
            padding: 2px 10px;
            margin: 25px 25px 0 0;
            color: Black !important;
        }
    </style>


    <div id=""div-twitter-container"">
        <div id=""div-twitter-done"">Tweeted!</div>
        <h3>What's on your mind?</h3>
        <div>
            "));
            // Panel1, with the text box and button, goes into the first inner div of the
            // container.
            @__parser.AddParsedSubObject(this.__BuildControlPanel1());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
        </div>
        <div>
            <table cellpadding=""0"" cellspacing=""0"" border=""0"">
                <tr>
                    <td id=""td-twitter-pic"">
                        "));
            @__parser.AddParsedSubObject(this.__BuildControllitTwitPic());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
                    </td>
                    <td id=""td-twitter-tweet"">
                        <h1>"));
            @__parser.AddParsedSubObject(this.__BuildControllitTwitQuote());
            // litTwitQuote lands inside the h1 and litTwitTime inside the h2 of td-twitter-tweet,
            // which the #td-twitter-tweet h1 and h2 rules style.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</h1>\r\n                        <h2>"));
            @__parser.AddParsedSubObject(this.__BuildControllitTwitTime());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"</h2>
                    </td>
                </tr>
            </table>
        </div>
    </div>

"));
            return @__ctrl;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private global::System.Web.UI.WebControls.Literal __BuildControllitStatus() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.litStatus = @__ctrl;
            @__ctrl.ID = "litStatus";
            return @__ctrl;
        }
        
        /// <summary>
        /// Attaches phBody to the web part itself, then a red paragraph holding litStatus.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void __BuildControlTree(SPTwitterAuthSPSVB2013.TwitterPosterWebPart.TwitterPosterWebPart __ctrl) {
            System.Web.UI.IParserAccessor @__parser = __ctrl;
            @__parser.AddParsedSubObject(this.__BuildControlphBody());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

<p style=""color: red;"">
    "));
            @__parser.AddParsedSubObject(this.__BuildControllitStatus());
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
</p>
"));
        }
        
        /// <summary>
        /// Must run before the Load event, since it hooks Page_Load; OnInit calls it.
        /// </summary>
        private void InitializeControl() {
            this.__BuildControlTree(this);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected virtual object Eval(string expression) {
            return global::System.Web.UI.DataBinder.Eval(this.Page.GetDataItem(), expression);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected virtual string Eval(string expression, string format) {
            return global::System.Web.UI.DataBinder.Eval(this.Page.GetDataItem(), expression, format);
        }

        #endregion

        public TwitterPosterWebPart()
        {
        }

        /// <summary>
        /// Order matters: base init, then the control tree, then the Click wiring, because
        /// imgbtnNewTweet is null until InitializeControl creates it. Wiring on every request lets
        /// the postback raise the click event.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            InitializeControl();
            this.imgbtnNewTweet.Click += new System.Web.UI.ImageClickEventHandler(this.imgbtnNewTweet_Click);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            #region Load up HTML if SP Open Auth is setup
            // Only the first request makes the verify call; postbacks skip it, and the click
            // handler reads the token without the network round trip.
            if (!this.Page.IsPostBack)
            {
                try
                {
                    // A non-null result means a token entry existed and the verify call and JSON
                    // parse completed. GetTwitterData returns null for a missing entry or on its
                    // own caught errors, leaving the placeholder hidden; this outer catch covers
                    // exceptions thrown outside its try, such as opening the SPSite or reading the
                    // login name.
                    if (this.GetTwitterData(TwitterPosterWebPart.DO_API_CALL) != null)
                    {
                        phBody.Visible = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteDebug(ex.ToString());
                }
            }
            #endregion
        }

        private void imgbtnNewTweet_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Clears any message left from an earlier request before this attempt.
            this.litStatus.Text = "";

            // Reads only the stored token with no network call; a null result means no entry for
            // this user or a read error, and then nothing is posted.
            TwitterData tData = this.GetTwitterData(TwitterPosterWebPart.DO_NOT_API_CALL);

            if (tData != null)
            {
                #region Make Post if fields filled in
                // Posts only when GenUtil.IsNull does not report the text box as empty.
                if (!GenUtil.IsNull(this.txtNewTweet.Text))
                {
                    try
                    {
                        oAuthTwitter oAuth = new oAuthTwitter();
                        oAuth.Token = tData.Token;
                        oAuth.TokenSecret = tData.TokenSecret;
                        // The trimmed text is URL-encoded into a status=... body for a POST to the
                        // update endpoint; the response string is not used.
                        oAuth.oAuthWebRequest(oAuthTwitter.Method.POST, oAuth.TWITTER_UPDATE, "status=" + oAuth.UrlEncode(this.txtNewTweet.Text.Trim()));
                        #region Process JSON
                        // Echoes the untrimmed text HTML-encoded, stamps it with server local time
                        // in the current culture's default format, and clears the box for the next
                        // post.
                        this.litTwitQuote.Text = HttpUtility.HtmlEncode(this.txtNewTweet.Text);
                        this.litTwitTime.Text = System.DateTime.Now.ToString();
                        this.txtNewTweet.Text = "";
                        // The fixed key "twitterSuccessPost" registers the fade script once per
                        // response, and true wraps it in script tags; it shows div-twitter-done
                        // for 800 ms in, 1200 ms held, 800 ms out.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "twitterSuccessPost", "$('#div-twitter-done').fadeIn(800).delay(1200).fadeOut(800);", true);
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        classes.Logger.WriteDebug(ex.ToString());
                        // The full exception goes to the log; the user sees only the HTML-encoded
                        // message.
                        this.litStatus.Text = HttpUtility.HtmlEncode(ex.Message);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Looks up the current user's token JSON in the site collection root web's property bag
        /// and deserializes it; with doApiCall true it also verifies the token against the API and
        /// fills litTwitPic, litTwitQuote and litTwitTime. Returns null when no entry exists or any
        /// step inside the try throws.
        /// </summary>
        private TwitterData GetTwitterData(bool doApiCall)
        {
            TwitterData tData = null;

            // Opening a new SPSite inside the elevated delegate gives the property bag read
            // elevated rights, while SPContext.Current.Web.CurrentUser still names the requesting
            // user because that context was created before elevation.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite oSite = new SPSite(SPContext.Current.Site.ID))
                {
                    // The key is derived from the claims login name, so each user has a separate
                    // property bag entry; GetPropBagKeyName is applied the same way for both the
                    // lookup and the read.
                    string bagKeyName = GenUtil.ExtractLoginNameFromClaims(SPContext.Current.Web.CurrentUser.LoginName);

                    try
                    {
                        if (oSite.RootWeb.AllProperties.ContainsKey(GenUtil.GetPropBagKeyName(bagKeyName)))
                        {
                            string tokenString = oSite.RootWeb.AllProperties[GenUtil.GetPropBagKeyName(bagKeyName)].ToString();
                            tData = GenUtil.JSONHelper.DeSerialize(tokenString);

                            if (doApiCall)
                            {
                                // attempt a call to the VerifyAPI
                                oAuthTwitter oAuth = new oAuthTwitter();
                                oAuth.Token = tData.Token;
                                oAuth.TokenSecret = tData.TokenSecret;
                                // GET to the verify endpoint with no parameters. Its parsed
                                // response replaces tData, so the token and secret are copied back
                                // from oAuth to keep the returned object usable for posting.
                                string responseData = oAuth.oAuthWebRequest(oAuthTwitter.Method.GET, oAuth.TWITTER_VERIFY, string.Empty);
                                tData = TwitterData.ProcessJsonResponseFromVerify(responseData);

                                tData.Token = oAuth.Token;
                                tData.TokenSecret = oAuth.TokenSecret;

                                // Prefixing "" turns a null property into an empty string before
                                // encoding; the image URL is attribute-encoded for the src value
                                // and the texts are HTML-encoded.
                                this.litTwitPic.Text = "<img src=\"" + HttpUtility.HtmlAttributeEncode("" + tData.ProfileImageUrl) + "\" />";
                                this.litTwitQuote.Text = HttpUtility.HtmlEncode("" + tData.LatestPostText);
                                this.litTwitTime.Text = HttpUtility.HtmlEncode("" + tData.LatestPostCreatedAt);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, such as unreadable JSON or a failed request, is
                        // logged, shown in litStatus and turned into a null result, so callers
                        // treat it the same as a user with no stored token.
                        classes.Logger.WriteDebug(ex.ToString());
                        this.litStatus.Text = HttpUtility.HtmlEncode(ex.Message);
                        tData = null;
                    }
                }
            });

            // RunWithElevatedPrivileges runs the delegate synchronously, so tData already holds
            // the delegate's result here.
            return tData;
        }
    }
}
