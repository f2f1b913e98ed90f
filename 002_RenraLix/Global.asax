<%@ Application Codebehind="Global.asax.cs" Inherits="RenraLix.WebApiApplication" Language="C#" %>
