<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsWindowsAgentPolicyEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="WinAgentSettingsEdit" Src="~/DesktopModules/ValreLor/Portal/ExchangeServer/UserControls/WinAgentSettingsEdit.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:WinAgentSettingsEdit ID="settings" runat="server" />
