<%@ Page CodeFile="text.aspx.cs" Inherits="text" %>
