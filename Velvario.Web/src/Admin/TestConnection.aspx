<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Admin.TestConnection" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="frmTest" runat="server">
<h3><%= Title %></h3>
<asp:Label ID="labelTest" runat="server" />
<input type="button" value="<%= mOK %>" onclick="window.close();" />
</form>
</body>
</html>
