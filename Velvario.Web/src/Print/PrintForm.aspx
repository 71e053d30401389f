<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.PrintForm" %>
<!DOCTYPE html>
<html>
<head><title>Print</title></head>
<body>
<form id="Form1" runat="server">
<asp:RadioButton ID="RadioButtonRangeAll" runat="server" GroupName="Range" />
<asp:RadioButton ID="RadioButtonRangePages" runat="server" GroupName="Range" />
<asp:TextBox ID="TextBoxRangeFrom" runat="server" />
<asp:TextBox ID="TextBoxRangeTo" runat="server" />
<asp:TextBox ID="TextBoxCopies" runat="server" />
<asp:CheckBox ID="CheckBoxCollate" runat="server" />
<asp:RadioButton ID="RadioButtonTimescaleAll" runat="server" GroupName="Timescale" />
<asp:RadioButton ID="RadioButtonTimescaleDates" runat="server" GroupName="Timescale" />
<asp:DropDownList ID="DropDownListTimescaleFromMonth" runat="server" />
<asp:TextBox ID="TextBoxTimescaleFromDay" runat="server" />
<asp:TextBox ID="TextBoxTimescaleFromYear" runat="server" />
<asp:DropDownList ID="DropDownListTimescaleToMonth" runat="server" />
<asp:TextBox ID="TextBoxTimescaleToDay" runat="server" />
<asp:TextBox ID="TextBoxTimescaleToYear" runat="server" />
<asp:CheckBox ID="CheckBoxLeftColumns" runat="server" />
<asp:Button ID="ButtonOk" runat="server" />
</form>
</body>
</html>
