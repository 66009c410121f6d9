/*
 * Two-step forms login web part: the first click checks the typed credentials with the configured
 * membership provider and keeps them in view state, and the second click needs the checkbox ticked
 * before signing the user in through SharePoint claims and redirecting. On the first request,
 * Page_Load shows either the login form or an "already logged in" message, based on whether the
 * current user is authenticated.
 */
using Microsoft.SharePoint.IdentityModel;
using SPTwitterAuthSPSVB2013.classes;
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;

namespace SPTwitterAuthSPSVB2013.CustomDbUserLoginWebPart
{
    [ToolboxItemAttribute(false)]
    public partial class CustomDbUserLoginWebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>
        /// InitializeControl builds the child controls and wires Page_Load and the button handlers,
        /// so running it in OnInit means the controls exist before view state and posted values are
        /// loaded into them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The username and password accepted in btnSubmit_OnClick are held in view state until
            // btnConfirm_OnClick reads them, so the page is asked to encrypt view state.
            this.Page.RegisterRequiresViewStateEncryption();
            InitializeControl();
        }

        private string vsUsername
        {
            get
            {
                return GenUtil.SafeTrim(ViewState["vsUsername"]);
            }
            set
            {
                ViewState["vsUsername"] = value;
            }
        }

        private string vsPassword
        {
            get
            {
                return GenUtil.SafeTrim(ViewState["vsPassword"]);
            }
            set
            {
                ViewState["vsPassword"] = value;
            }
        }

        /// <summary>
        /// Runs only on the first request, because on postbacks the placeholders keep their
        /// visibility through view state. If reading the identity throws, the error is logged and
        /// the login form is shown as for an anonymous user.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                try
                {
                    if (HttpContext.Current.User.Identity.IsAuthenticated)
                    {
                        phLogIn.Visible = false;
                        phMessage.Visible = true;
                    }
                    else
                    {
                        phLogIn.Visible = true;
                        phMessage.Visible = false;
                    }
                }
                catch (Exception exc)
                {
                    SPTwitterAuthSPSVB2013.classes.Logger.WriteDebug(exc.ToString());
                    phLogIn.Visible = true;
                    phMessage.Visible = false;
                }
            }
        }

        protected void btnSubmit_OnClick(object sender, EventArgs e)
        {
            litStatus.Text = "";
            if (GenUtil.IsNull(txtUsername.Text) || GenUtil.IsNull(txtPassword.Text))
            {
                litStatus.Text = "Please enter a username and password.";
                return;
            }

            // Membership.ValidateUser uses the default membership provider from configuration.
            if (!Membership.ValidateUser(txtUsername.Text, txtPassword.Text))
            {
                litStatus.Text = "Invalid username or password.";
                return;
            }

            // The credentials are copied here because a password-mode TextBox does not render its
            // value back, so txtPassword would be empty after the panels switch.
            this.vsUsername = txtUsername.Text;
            this.vsPassword = txtPassword.Text;

            this.pnlPart1.Visible = false;
            this.pnlPart2.Visible = true;
        }

        protected void btnConfirm_OnClick(object sender, EventArgs e)
        {
            litStatus.Text = "";
            if (!chkNotEnemy.Checked)
            {
                litStatus.Text = "Please confirm you are not \"The Enemy\".";
                return;
            }

            // Uses the saved values, not the text boxes, with the referring URL as the sign-in
            // context.
            if (!SPClaimsUtility.AuthenticateFormsUser(this.Context.Request.UrlReferrer, this.vsUsername, this.vsPassword))
            {
                litStatus.Text = "Invalid username or password.";
                return;
            }
            // The true argument asks for a persistent forms cookie before redirecting to the
            // return URL.
            FormsAuthentication.RedirectFromLoginPage(this.vsUsername, true);
        }
    }
}
