<%@ Application Codebehind="Global.asax.cs" Inherits="Sellerex.MvcApplication" Language="C#" %>
