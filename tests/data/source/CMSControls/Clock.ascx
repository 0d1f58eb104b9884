<%@ Control Language="C#" %><%= System.DateTime.Now %>
