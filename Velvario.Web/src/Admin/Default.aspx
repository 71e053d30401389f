<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Admin._Default1" %>
<!DOCTYPE html>
<html>
<head runat="server"></head>
<body>
<form id="frmAdmin" runat="server">
<div><%= ConectedUsers %></div>
<div><%= AlertMessage %></div>

<h2><%= TabNames[0] %></h2>
<asp:CheckBox ID="checkLoadSubprojects" runat="server" />
<asp:CheckBox ID="checkAllowNetworkPaths" runat="server" />
<asp:CheckBox ID="checkDisableCaching" runat="server" />
<h3><%= lblTitlePrint %></h3>
<asp:CheckBox ID="checkPrintOptimization" runat="server" />
<asp:Label ID="labelMaxPrintJobs" runat="server" /><asp:TextBox ID="textMaxPrintJobs" runat="server" />
<asp:Label ID="labelDefaultPrintPages" runat="server" /><asp:TextBox ID="textDefaultPrintPages" runat="server" />
<asp:CheckBox ID="checkUseSessionTimeout" runat="server" />
<asp:Label ID="labelSessionTimeout" runat="server" /><asp:TextBox ID="textSessionTimeout" runat="server" />
<asp:Label ID="labelApplicationURL" runat="server" /><asp:TextBox ID="textApplicationURL" runat="server" />
<asp:Label ID="labelExitRedirect" runat="server" /><asp:TextBox ID="textExitRedirect" runat="server" />

<h2><%= TabNames[1] %></h2>
<asp:CheckBox ID="checkUsePagination" runat="server" />
<asp:Label ID="lblMaxTask" runat="server" /><asp:TextBox ID="textMaxTask" runat="server" />
<asp:Label ID="lblMaxResource" runat="server" /><asp:TextBox ID="textMaxResource" runat="server" />
<asp:CheckBox ID="checkShowBarFormat" runat="server" />
<asp:CheckBox ID="checkShowTitle" runat="server" />
<asp:CheckBox ID="checkShowMenu" runat="server" />
<asp:CheckBox ID="checkShowToolbar" runat="server" />
<asp:CheckBox ID="checkShowViewBar" runat="server" />
<h3><%= lblTitleResouceUsage %></h3>
<asp:CheckBox ID="checkMergeResources" runat="server" />
<asp:Label ID="labelWeeksDisplayed" runat="server" /><asp:TextBox ID="txtNrWeeksDisplayed" runat="server" />
<asp:CheckBox ID="checkCurrentDateWeek" runat="server" />
<asp:CheckBox ID="checkShowUnassigned" runat="server" />
<asp:CheckBox ID="checkUseHierarchical" runat="server" />

<h2><%= TabNames[2] %></h2>
<asp:Label ID="labelSMTPServer" runat="server" /><asp:TextBox ID="textSMTPServer" runat="server" />
<asp:Label ID="labelMailFrom" runat="server" /><asp:TextBox ID="textMailFrom" runat="server" />
<asp:Label ID="labelMailBody" runat="server" /><asp:TextBox ID="textMailBody" runat="server" TextMode="MultiLine" />

<h2><%= TabNames[3] %></h2>
<asp:Label ID="labelShow" runat="server" /><asp:ListBox ID="listMenuEnabled" runat="server" />
<asp:Label ID="labelHide" runat="server" /><asp:ListBox ID="listMenuDisabled" runat="server" />
<asp:TextBox ID="textShow" runat="server" />
<asp:TextBox ID="textHide" runat="server" />

<h2><%= TabNames[4] %></h2>
<asp:Label ID="labelDefaultLanguage" runat="server" /><asp:DropDownList ID="DropListDefaultLanuage" runat="server" />
<asp:Label ID="labelTheme" runat="server" /><asp:DropDownList ID="DropListThemes" runat="server" />
<asp:CheckBox ID="checkShowLinkOnTop" runat="server" />

<h2><%= TabNames[5] %></h2>
<asp:Label ID="labelMPPPath" runat="server" /><asp:ListBox ID="listMPPPath" runat="server" />
<asp:TextBox ID="textMPPPath" runat="server" />
<input type="button" value="<%= lblAdd %>" />
<input type="button" value="<%= lblRemove %>" />
<input type="button" value="<%= lblTestConnection %>" />
<asp:TextBox ID="textServerLink" runat="server" />

<h2><%= TabNames[6] %></h2>
<asp:RadioButton ID="radioAllDSN" runat="server" GroupName="DSN" />
<asp:RadioButton ID="radioAllowedDSN" runat="server" GroupName="DSN" />
<asp:Label ID="labelAlow" runat="server" /><asp:ListBox ID="listODBCAllow" runat="server" />
<asp:Label ID="labelDeny" runat="server" /><asp:ListBox ID="listODBCDeny" runat="server" />
<asp:TextBox ID="textAllow" runat="server" />

<h2><%= TabNames[7] %></h2>
<asp:Label ID="labelSharePointUserName" runat="server" /><asp:TextBox ID="textSharePointUserName" runat="server" />
<asp:Label ID="labelSharePointPassword" runat="server" /><asp:TextBox ID="textSharePointPassword" runat="server" TextMode="Password" />
<div><%= lblSharePointMessage %></div>

<ul>
<% foreach (HelpEntry help in ShortDescriptions) { %>
<li><a href="<%= help.HelpLink %>"><%= help.ToolTip %></a></li>
<% } %>
</ul>
<script type="text/javascript">
var DefaultLanguage = "<%= DefaultLanguage %>";
var AllowDSNList = <%= AllowDSNList %>;
var DenyDSNList = <%= DenyDSNList %>;
var AllDSNList = <%= AllDSNList %>;
var radioDSNAll = <%= radioDSNAll %>;
</script>
<% btnOK.Text = mOk; %><asp:Button ID="btnOK" runat="server" />
<input type="reset" value="<%= mCancel %>" />
</form>
</body>
</html>
