<%@ WebHandler Language="C#" Class="Lanvafen.Analytics.PivotGrid.Server.Handlers.ExportDataTableWrapperHandler" %>
