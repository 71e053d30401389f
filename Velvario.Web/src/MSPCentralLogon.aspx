<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.MSPCentralLogon" %>
<!DOCTYPE html>
<html>
<head><title><%= Title %></title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lblServer" runat="server" />
<asp:Label ID="lblUsername" runat="server" />
<asp:TextBox ID="txtUsername" runat="server" />
<asp:Label ID="lblPassword" runat="server" />
<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
<asp:Button ID="btnGo" runat="server" Text="OK" />
<asp:Button ID="btnCancel" runat="server" />
<asp:Label ID="lblError" runat="server" />
</form>
</body>
</html>
