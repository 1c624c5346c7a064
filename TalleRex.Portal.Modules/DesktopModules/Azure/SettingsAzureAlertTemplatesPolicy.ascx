<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.SettingsAzureAlertTemplatesPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AlertTemplates" Src="~/DesktopModules/Azure/UserControls/AlertTemplates.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:AlertTemplates ID="AzureAlertTemplates" runat="server" />
