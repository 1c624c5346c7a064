<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.InternetZoneSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="colPanelSettings" runat="server" />
<asp:Panel ID="pnlSettings" runat="server" />
<asp:Label ID="lblLogonIntranet" runat="server" Text="Logon Intranet" />
<tr:BootstrapDropDownList ID="ddlLogonIntranet" runat="server" />
<asp:Label ID="lblLogonTrusted" runat="server" Text="Logon Trusted" />
<tr:BootstrapDropDownList ID="ddlLogonTrusted" runat="server" />
<asp:Label ID="lblLogonInternet" runat="server" Text="Logon Internet" />
<tr:BootstrapDropDownList ID="ddlLogonInternet" runat="server" />
<asp:Label ID="lblLogonRestricted" runat="server" Text="Logon Restricted" />
<tr:BootstrapDropDownList ID="ddlLogonRestricted" runat="server" />
