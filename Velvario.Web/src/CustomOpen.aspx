<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.CustomOpen" %>
<!DOCTYPE html>
<html>
<head><title>Open</title></head>
<body>
<form id="formOpen" runat="server">
<asp:FileUpload ID="txtMPPFile" runat="server" />
<asp:Button ID="cmdSubmit" runat="server" Text="Open" />
</form>
</body>
</html>
