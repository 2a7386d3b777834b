<%@ WebService Language="C#" Class="AssetManagement.AssetManagementService" %>
