<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.CustomOpenSharePoint" %>
<!DOCTYPE html>
<html>
<head><title>Open</title></head>
<body>
<form id="formOpen" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<asp:FileUpload ID="txtMPPFile" runat="server" />
<asp:Button ID="cmdSubmit" runat="server" Text="Open" OnClick="cmdSubmit_Click" />
</form>
</body>
</html>
