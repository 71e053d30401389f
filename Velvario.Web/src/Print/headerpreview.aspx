<%@ Page Language="C#" AutoEventWireup="true" Inherits="Print_headerpreview" %>
