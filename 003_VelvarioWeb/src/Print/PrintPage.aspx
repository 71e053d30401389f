<%@ Page Language="C#" AutoEventWireup="true" Inherits="Velvario.Web.Print.Migrated_PrintPage" %><form id="Form1" runat="server"></form>
