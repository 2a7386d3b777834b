<%@ Application Inherits="AssetManagement.Global" Language="C#" %>
