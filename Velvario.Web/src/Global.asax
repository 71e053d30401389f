<%@ Application Inherits="Velvario.Web.Global" Language="C#" %>
