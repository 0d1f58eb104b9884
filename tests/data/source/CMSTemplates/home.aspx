<%@ Page CodeFile="home.aspx.cs" Inherits="home" %>
