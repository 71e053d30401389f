<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.Migrated_PageSetup" %>
<!DOCTYPE html>
<html>
<head><title>Page Setup</title></head>
<body>
<form id="Form1" runat="server">
<fieldset>
<asp:RadioButton ID="RadioButtonOrientationPortrait" runat="server" GroupName="Orientation" />
<asp:RadioButton ID="RadioButtonOrientationLandscape" runat="server" GroupName="Orientation" />
<asp:RadioButton ID="RadioButtonScalingAdjust" runat="server" GroupName="Scaling" />
<asp:TextBox ID="TextBoxScaling" runat="server" />
<asp:RadioButton ID="RadioButtonScalingFitTo" runat="server" GroupName="Scaling" />
<asp:TextBox ID="TextBoxFitToWide" runat="server" />
<asp:TextBox ID="TextBoxFitToTall" runat="server" />
<asp:DropDownList ID="DropDownListPaperSize" runat="server" />
<asp:TextBox ID="TextBoxFirstPageNumber" runat="server" />
<asp:RadioButton ID="RadioButtonUnitsCentimeters" runat="server" GroupName="Units" />
<asp:RadioButton ID="RadioButtonUnitsInches" runat="server" GroupName="Units" />
<asp:TextBox ID="TextBoxMarginsTop" runat="server" />
<asp:TextBox ID="TextBoxMarginsLeft" runat="server" />
<asp:TextBox ID="TextBoxMarginsRight" runat="server" />
<asp:TextBox ID="TextBoxMarginsBottom" runat="server" />
<asp:RadioButton ID="RadioButtonBordersEveryPage" runat="server" GroupName="Borders" />
<asp:RadioButton ID="RadioButtonBordersNone" runat="server" GroupName="Borders" />
</fieldset>
<fieldset>
<textarea id="TextAreaHeaderLeft" runat="server"></textarea>
<textarea id="TextAreaHeaderCenter" runat="server"></textarea>
<textarea id="TextAreaHeaderRight" runat="server"></textarea>
<asp:Label ID="LabelHeaderGeneral" runat="server" /><asp:DropDownList ID="DropDownHeaderGeneral" runat="server" />
<asp:Label ID="LabelHeaderProjectFields" runat="server" /><asp:DropDownList ID="DropDownHeaderProjectFields" runat="server" />
<textarea id="TextAreaFooterLeft" runat="server"></textarea>
<textarea id="TextAreaFooterCenter" runat="server"></textarea>
<textarea id="TextAreaFooterRight" runat="server"></textarea>
<asp:Label ID="LabelFooterGeneral" runat="server" /><asp:DropDownList ID="DropDownFooterGeneral" runat="server" />
<asp:Label ID="LabelFooterProjectFields" runat="server" /><asp:DropDownList ID="DropDownFooterProjectFields" runat="server" />
</fieldset>
<fieldset>
<asp:RadioButton ID="RadioButtonLegendEveryPage" runat="server" GroupName="Legend" />
<asp:RadioButton ID="RadioButtonLegendLegendPage" runat="server" GroupName="Legend" />
<asp:RadioButton ID="RadioButtonLegendNone" runat="server" GroupName="Legend" />
<asp:CheckBox ID="CheckBoxPrintAllColumns" runat="server" />
<asp:CheckBox ID="CheckBoxPrintFirstColumns" runat="server" />
<asp:TextBox ID="TextBoxPrintNumberOfColumns" runat="server" />
<asp:CheckBox ID="CheckBoxPrintNotes" runat="server" />
<asp:CheckBox ID="CheckBoxPrintBlankPages" runat="server" />
<asp:RadioButton ID="RadioButtonTimescaleAll" runat="server" GroupName="Timescale" />
<asp:RadioButton ID="RadioButtonTimescaleDates" runat="server" GroupName="Timescale" />
<asp:DropDownList ID="DropDownListTimescaleFromMonths" runat="server" />
<asp:TextBox ID="TextBoxTimescaleFromDay" runat="server" />
<asp:TextBox ID="TextBoxTimescaleFromYear" runat="server" />
<asp:DropDownList ID="DropDownListTimescaleToMonths" runat="server" />
<asp:TextBox ID="TextBoxTimescaleToDay" runat="server" />
<asp:TextBox ID="TextBoxTimescaleToYear" runat="server" />
<asp:RadioButton ID="RadioButtonViewCalendarMonthsPerPage1" runat="server" GroupName="MonthsPerPage" />
<asp:RadioButton ID="RadioButtonViewCalendarMonthsPerPage2" runat="server" GroupName="MonthsPerPage" />
<asp:CheckBox ID="CheckBoxViewCalendarTitle" runat="server" />
<asp:CheckBox ID="CheckBoxViewCalendarShowAditionalTasks" runat="server" />
<asp:RadioButton ID="RadioButtonViewCalendarAditinalAfterEveryPage" runat="server" GroupName="Additional" />
<asp:RadioButton ID="RadioButtonViewCalendarAditionalAfterLastPage" runat="server" GroupName="Additional" />
</fieldset>
<asp:Button ID="ButtonPrintPreview" runat="server" />
<asp:Button ID="ButtonOk" runat="server" />
<asp:Button ID="ButtonPrint" runat="server" />
</form>
</body>
</html>
