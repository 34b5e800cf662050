<%@ Application Codebehind="Global.asax.cs" Inherits="AlreRex.MvcApplication" Language="C#" %>
