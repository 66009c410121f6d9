using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SPTwitterAuthSPSVB2013.CustomDbUserLoginWebPart
{
    public partial class CustomDbUserLoginWebPart
    {
        protected TextBox txtUsername;
        protected TextBox txtPassword;
        protected Button btnSubmit;
        protected Panel pnlPart1;
        protected CheckBox chkNotEnemy;
        protected Button btnConfirm;
        protected Panel pnlPart2;
        protected Literal litStatus;
        protected PlaceHolder phLogIn;
        protected PlaceHolder phMessage;

        public static implicit operator TemplateControl(CustomDbUserLoginWebPart target)
        {
            if (target == null) return null;
            return target.TemplateControl;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private TextBox __BuildControltxtUsername()
        {
            TextBox textBox = new TextBox();
            txtUsername = textBox;
            textBox.ApplyStyleSheetSkin(this.Page);
            textBox.ID = "txtUsername";
            textBox.CssClass = "form_tb";
            return textBox;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private TextBox __BuildControltxtPassword()
        {
            TextBox textBox = new TextBox();
            txtPassword = textBox;
            textBox.ApplyStyleSheetSkin(this.Page);
            textBox.ID = "txtPassword";
            textBox.CssClass = "form_tb";
            textBox.TextMode = TextBoxMode.Password;
            return textBox;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Button __BuildControlbtnSubmit()
        {
            Button button = new Button();
            btnSubmit = button;
            button.ApplyStyleSheetSkin(this.Page);
            button.ID = "btnSubmit";
            button.Text = "Login";
            button.CssClass = "form_btn";
            button.Click -= btnSubmit_OnClick;
            button.Click += btnSubmit_OnClick;
            return button;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Panel __BuildControlpnlPart1()
        {
            Panel panel = new Panel();
            pnlPart1 = panel;
            panel.ApplyStyleSheetSkin(this.Page);
            panel.ID = "pnlPart1";
            panel.Visible = true;
            panel.DefaultButton = "btnSubmit";

            IParserAccessor parser = panel;
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n                        <div class=\"header\">\r\n                            Enter your credentials below to login.\r\n                        </div>\r\n\r\n                        <div class=\"control\">\r\n                            Username:<br />\r\n                            "));
            parser.AddParsedSubObject(__BuildControltxtUsername());
            parser.AddParsedSubObject(new LiteralControl("\r\n                        </div>\r\n\r\n                        <div class=\"control\">\r\n                            Password:<br />\r\n                            "));
            parser.AddParsedSubObject(__BuildControltxtPassword());
            parser.AddParsedSubObject(new LiteralControl("\r\n                        </div>\r\n\r\n                        <div class=\"action\">\r\n                            "));
            parser.AddParsedSubObject(__BuildControlbtnSubmit());
            parser.AddParsedSubObject(new LiteralControl("\r\n                        </div>\r\n\r\n                    "));
            return panel;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private CheckBox __BuildControlchkNotEnemy()
        {
            CheckBox checkBox = new CheckBox();
            chkNotEnemy = checkBox;
            checkBox.ApplyStyleSheetSkin(this.Page);
            checkBox.ID = "chkNotEnemy";
            checkBox.Text = "";
            checkBox.CssClass = "form_cb";
            return checkBox;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Button __BuildControlbtnConfirm()
        {
            Button button = new Button();
            btnConfirm = button;
            button.ApplyStyleSheetSkin(this.Page);
            button.ID = "btnConfirm";
            button.Text = "Confirm";
            button.CssClass = "form_btn";
            button.Click -= btnConfirm_OnClick;
            button.Click += btnConfirm_OnClick;
            return button;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Panel __BuildControlpnlPart2()
        {
            Panel panel = new Panel();
            pnlPart2 = panel;
            panel.ApplyStyleSheetSkin(this.Page);
            panel.ID = "pnlPart2";
            panel.Visible = false;
            panel.DefaultButton = "btnConfirm";

            IParserAccessor parser = panel;
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n                        <div class=\"header\">\r\n                            Please confirm you are not the enemy.\r\n                        </div>\r\n\r\n                        <div class=\"banner2\">\r\n                            &nbsp;\r\n                        </div>\r\n\r\n                        <div class=\"control\">\r\n                            "));
            parser.AddParsedSubObject(__BuildControlchkNotEnemy());
            parser.AddParsedSubObject(new LiteralControl("I am not the enemy.\r\n                        </div>\r\n\r\n                        <div class=\"action\">\r\n                            "));
            parser.AddParsedSubObject(__BuildControlbtnConfirm());
            parser.AddParsedSubObject(new LiteralControl("\r\n                        </div>\r\n\r\n                    "));
            return panel;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Literal __BuildControllitStatus()
        {
            Literal literal = new Literal();
            litStatus = literal;
            literal.ID = "litStatus";
            return literal;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private PlaceHolder __BuildControlphLogIn()
        {
            PlaceHolder placeHolder = new PlaceHolder();
            phLogIn = placeHolder;
            placeHolder.ID = "phLogIn";

            IParserAccessor parser = placeHolder;
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n            <div class=\"logincontainer1\">\r\n\r\n                <div class=\"logincontainer2\">\r\n\r\n                    <div class=\"banner\">\r\n                        &nbsp;\r\n                    </div>\r\n\r\n                    "));
            parser.AddParsedSubObject(__BuildControlpnlPart1());
            parser.AddParsedSubObject(__BuildControlpnlPart2());
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n                    <div class=\"validator\">\r\n                        "));
            parser.AddParsedSubObject(__BuildControllitStatus());
            parser.AddParsedSubObject(new LiteralControl("\r\n                    </div>\r\n\r\n                </div>\r\n\r\n            </div>\r\n\r\n"));
            return placeHolder;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private PlaceHolder __BuildControlphMessage()
        {
            PlaceHolder placeHolder = new PlaceHolder();
            phMessage = placeHolder;
            placeHolder.ID = "phMessage";

            IParserAccessor parser = placeHolder;
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n    <h3>You are already logged in.</h3>\r\n\r\n"));
            return placeHolder;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private void __BuildControlTree(CustomDbUserLoginWebPart __ctrl)
        {
            IParserAccessor parser = __ctrl;
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n<link href=\"/_layouts/15/SPTwitterAuthSPSVB2013/resources/mystyles.css\" rel=\"stylesheet\" />\r\n\r\n"));
            parser.AddParsedSubObject(__BuildControlphLogIn());
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n"));
            parser.AddParsedSubObject(__BuildControlphMessage());
            parser.AddParsedSubObject(new LiteralControl("\r\n"));
        }

        private void InitializeControl()
        {
            __BuildControlTree(this);
            this.Load += Page_Load;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual object Eval(string expression)
        {
            return DataBinder.Eval(this.Page.GetDataItem(), expression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual string Eval(string expression, string format)
        {
            return DataBinder.Eval(this.Page.GetDataItem(), expression, format);
        }
    }
}
