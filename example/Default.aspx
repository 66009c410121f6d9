<%@ Page Language="C#" %>
<%@ Register Assembly="SPTwitterAuthSPSVB2013" Namespace="SPTwitterAuthSPSVB2013.TwitterPosterWebPart" TagPrefix="sp" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Twitter</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scriptManager" runat="server" />
        <asp:LoginView ID="adminView" runat="server">
            <RoleGroups>
                <asp:RoleGroup Roles="DynamicAdmins">
                    <ContentTemplate><p id="role">You are in DynamicAdmins.</p></ContentTemplate>
                </asp:RoleGroup>
            </RoleGroups>
            <LoggedInTemplate><p id="role">You are not in DynamicAdmins.</p></LoggedInTemplate>
        </asp:LoginView>
        <sp:TwitterPosterWebPart ID="twitter" runat="server" />
    </form>
</body>
</html>
