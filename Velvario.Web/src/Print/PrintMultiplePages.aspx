<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.PrintMultiplePages" %>
<!DOCTYPE html>
<html>
<head><title>Print</title></head>
<body>
<form id="Form1" runat="server">
</form>
</body>
</html>
