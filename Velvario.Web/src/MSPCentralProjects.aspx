<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.MSPCentralProjects" %>
<!DOCTYPE html>
<html>
<head><title><%= Title %></title></head>
<body>
<form id="frmOpenODBC" runat="server">
<div><%= LoggedUserName %></div>
<ul>
<% foreach (EltaVo.MPPCentral.Project project in Projects) { %>
<li><a href="MSPCentralProjects.aspx?project=<%= HttpUtility.UrlEncode(project.Name) %>"><%= HttpUtility.HtmlEncode(project.Name) %></a></li>
<% } %>
</ul>
<input type="hidden" id="SortByField" runat="server" />
<input type="hidden" id="SortByType" runat="server" />
<input type="hidden" id="ProjectID" runat="server" />
<input type="hidden" id="Operation" runat="server" />
<input type="button" id="btnOpen" runat="server" />
</form>
</body>
</html>
