<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.PViews" %>
<!DOCTYPE html>
<html>
<head><title>Project Viewer</title></head>
<body class="<%= osTheme %>">
<form id="frmMainForm" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" EnablePageMethods="true" />
<asp:HyperLink ID="SelectLanguage" runat="server" />
<asp:Label ID="ProjectTitle" runat="server" />
<asp:Label ID="ProjectDurationInfo" runat="server" />
<asp:HyperLink ID="Help" runat="server" />
<asp:HyperLink ID="Open" runat="server" />
<asp:HyperLink ID="ViewsLink" runat="server" />
<asp:HyperLink ID="Options" runat="server" />
<asp:HyperLink ID="Home" runat="server" />
<asp:HyperLink ID="Update" runat="server" />
<asp:HyperLink ID="HyperLink1" runat="server" />
<asp:HyperLink ID="HyperLink2" runat="server" />
</form>
</body>
</html>
