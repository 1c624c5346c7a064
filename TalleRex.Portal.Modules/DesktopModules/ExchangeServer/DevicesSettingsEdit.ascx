<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.DevicesSettingsEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="WinAgentSettingsEdit" Src="~/DesktopModules/ValreLor/Portal/ExchangeServer/UserControls/WinAgentSettingsEdit.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Edit Devices Settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:WinAgentSettingsEdit ID="settingsEdit" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" runat="server" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" OnCancelClick="btnCacel_Click" />
