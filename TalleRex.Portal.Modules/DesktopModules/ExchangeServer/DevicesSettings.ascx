<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.DevicesSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="WinAgentSettings" Src="~/DesktopModules/ExchangeServer/UserControls/WinAgentSettings.ascx" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Devices Settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:WinAgentSettings ID="settings" runat="server" />
