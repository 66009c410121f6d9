<%@ Page Language="C#" %>
<%@ Register Assembly="SPTwitterAuthSPSVB2013" Namespace="SPTwitterAuthSPSVB2013.CustomDbUserLoginWebPart" TagPrefix="sp" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Login</title></head>
<body>
    <form id="form1" runat="server">
        <sp:CustomDbUserLoginWebPart ID="login" runat="server" />
        <p><a href="AddUser.aspx">Add a user</a></p>
    </form>
</body>
</html>
