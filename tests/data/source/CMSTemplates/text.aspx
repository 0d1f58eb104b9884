<%@ Page Language="C#" CodeFile="text.aspx.cs" Inherits="text" %>
<html><body><form runat="server"></form></body></html>
