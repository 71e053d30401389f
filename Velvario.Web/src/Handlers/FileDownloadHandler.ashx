<%@ WebHandler Language="C#" Class="Velvario.Web.Handlers.FileDownloadHandler" %>
