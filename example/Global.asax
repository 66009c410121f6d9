<%@ Application Language="C#" %>
<script runat="server">
    // Mono's WebPart can't render itself (its Direction is not implemented), so the host renders
    // a web part's controls in its place, as SharePoint's chrome would.
    public class WebPartAdapter : System.Web.UI.Adapters.ControlAdapter
    {
        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }

    protected void Application_BeginRequest(object sender, EventArgs e)
    {
        Request.Browser.Adapters[typeof(System.Web.UI.WebControls.WebParts.WebPart)] = typeof(WebPartAdapter);
    }
</script>
