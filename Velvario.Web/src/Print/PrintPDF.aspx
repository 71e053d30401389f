<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.PrintPDF" %>
<!DOCTYPE html>
<html>
<head><title>Print</title></head>
<body>
</body>
</html>
