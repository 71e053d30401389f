<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Actions" %>
<!DOCTYPE html>
<html>
<head><title>Actions</title></head>
<body>
<form id="Form1" runat="server">
</form>
</body>
</html>
