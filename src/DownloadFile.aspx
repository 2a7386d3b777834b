<%@ Page Language="C#" AutoEventWireup="false" Inherits="AssetManagement.DownloadFile" %>
