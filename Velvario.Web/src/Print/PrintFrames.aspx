<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.PrintFrames" %>
<!DOCTYPE html>
<html>
<head><title>Print preview</title></head>
<body>
<script type="text/javascript"><%= jsOnStart %></script>
</body>
</html>
