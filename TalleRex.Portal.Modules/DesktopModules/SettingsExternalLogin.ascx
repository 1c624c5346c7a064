<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsExternalLogin" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="SettingsMsExternalLogin" Src="~/DesktopModules/SettingsMsExternalLogin.ascx" %>
<tr:CollapsiblePanel ID="secMsAccountLoginPortal" runat="server" />
<asp:Panel ID="pnlMsAccountLoginPortal" runat="server" />
<uc:SettingsMsExternalLogin ID="msExternalLoginPortal" runat="server" />
<tr:CollapsiblePanel ID="secMsAccountLoginWebDav" runat="server" />
<asp:Panel ID="pnlMsAccountLoginWebDav" runat="server" />
<uc:SettingsMsExternalLogin ID="msExternalLoginWebDav" runat="server" />
