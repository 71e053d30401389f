<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.Migrated_PrintPage" %>
