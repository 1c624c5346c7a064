<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsSelfCreatedCustomersPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<tr:CollapsiblePanel ID="secPanelSettingsImages" runat="server" />
<asp:Panel ID="PanelSettingsImages" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblThankYouMessage" runat="server" Text="Thank You Message" />
<uc:CynedexCKEditor ID="ckThankYouMessage" runat="server" />
