<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Add a user</title></head>
<body>
    <form id="form1" runat="server">
        <asp:CreateUserWizard ID="createUser" runat="server" LoginCreatedUser="false" ContinueDestinationPageUrl="~/Login.aspx" />
    </form>
</body>
</html>
