<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Compare365" %>
<!DOCTYPE html>
<html>
<head><title>Compare</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" EnablePageMethods="true" />
</form>
</body>
</html>
