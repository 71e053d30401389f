<%@ WebHandler Language="C#" Class="Velvario.Web.Files.Uploader1" %>
