<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.Migrated_SendEmail" %>
<!DOCTYPE html>
<html>
<head><title>Send</title></head>
<body>
<form id="Form1" runat="server">
</form>
</body>
</html>
