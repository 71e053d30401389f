<%@ WebService Language="C#" Class="Velvario.Web.Files.Uploader" %>
