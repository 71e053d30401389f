<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Views" %>
<!DOCTYPE html>
<html>
<head><title><%= PageTitle %></title></head>
<body>
<form id="frmMainForm" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" EnablePageMethods="true" />
<h1><%= PageHeader %></h1>
<script type="text/javascript"><%= jsTrialMessage %></script>
</form>
</body>
</html>
