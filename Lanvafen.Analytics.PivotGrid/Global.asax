<%@ Application Codebehind="src/Global.asax.cs" Inherits="Lanvafen.Analytics.PivotGrid.Global" Language="C#" %>
