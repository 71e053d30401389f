<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.PrintImages" %>
<!DOCTYPE html>
<html>
<head><title>Print</title></head>
<body>
<form id="Form1" runat="server">
<script type="text/javascript">var pages = [<%= pages %>];</script>
<%= imagesHTML %>
</form>
</body>
</html>
