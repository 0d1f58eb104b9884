<%@ Page Language="C#" CodeFile="home.aspx.cs" Inherits="home" %>
<html><body><form runat="server"></form></body></html>
