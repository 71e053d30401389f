<%@ Page Language="C#" AutoEventWireup="true" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head><title>PIN</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="labelInvalid" runat="server" Visible="false" Text="Invalid PIN" />
<asp:TextBox ID="PIN" runat="server" TextMode="Password" />
<asp:CheckBox ID="remember" runat="server" />
<input type="submit" value="OK" />
</form>
</body>
</html>
