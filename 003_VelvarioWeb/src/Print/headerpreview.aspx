<%@ Page Language="C#" AutoEventWireup="true" Inherits="Print_headerpreview" %><form id="form1" runat="server"></form>
