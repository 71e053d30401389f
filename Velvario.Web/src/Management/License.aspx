<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.License" %>
<!DOCTYPE html>
<html>
<head><title>License</title></head>
<body>
<form id="form1" runat="server">
<asp:Image ID="Image1" runat="server" />
<asp:Label ID="lblError" runat="server" />
<asp:Label ID="lblLicenseTypeText" runat="server" />
<asp:Label ID="lblLicenseType" runat="server" />
<asp:Label ID="lblGetLicense" runat="server" />
<asp:TextBox ID="tbKey" runat="server" />
<asp:RequiredFieldValidator ID="rfvKey" runat="server" ControlToValidate="tbKey" />
<asp:Button ID="btnAccept" runat="server" OnClick="btnAccept_Click" />
<asp:Label ID="lblNotValid" runat="server" Visible="false" />
<asp:HyperLink ID="hlClose" runat="server" NavigateUrl="~/tViews.aspx" Text="Close" />
</form>
</body>
</html>
