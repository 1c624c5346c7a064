<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.InternetZoneSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cp" Namespace="" Assembly="TalleRex.Portal.Modules" %>
<cp:CollapsiblePanel ID="colPanelSettings" runat="server" />
<asp:Panel ID="pnlSettings" runat="server" />
<asp:Label ID="lblLogonIntranet" runat="server" Text="Logon Intranet" />
<tr:BootstrapDropDownList ID="ddlLogonIntranet" runat="server"><asp:ListItem Value="-" Text="-" /><asp:ListItem Value="0" Text="Automatic logon with current user name and password" /><asp:ListItem Value="10000" Text="Prompt for user name and password" /><asp:ListItem Value="20000" Text="Automatic logon only in Intranet zone" /><asp:ListItem Value="30000" Text="Anonymous logon" /></tr:BootstrapDropDownList>
<asp:Label ID="lblLogonTrusted" runat="server" Text="Logon Trusted" />
<tr:BootstrapDropDownList ID="ddlLogonTrusted" runat="server"><asp:ListItem Value="-" Text="-" /><asp:ListItem Value="0" Text="Automatic logon with current user name and password" /><asp:ListItem Value="10000" Text="Prompt for user name and password" /><asp:ListItem Value="20000" Text="Automatic logon only in Intranet zone" /><asp:ListItem Value="30000" Text="Anonymous logon" /></tr:BootstrapDropDownList>
<asp:Label ID="lblLogonInternet" runat="server" Text="Logon Internet" />
<tr:BootstrapDropDownList ID="ddlLogonInternet" runat="server"><asp:ListItem Value="-" Text="-" /><asp:ListItem Value="0" Text="Automatic logon with current user name and password" /><asp:ListItem Value="10000" Text="Prompt for user name and password" /><asp:ListItem Value="20000" Text="Automatic logon only in Intranet zone" /><asp:ListItem Value="30000" Text="Anonymous logon" /></tr:BootstrapDropDownList>
<asp:Label ID="lblLogonRestricted" runat="server" Text="Logon Restricted" />
<tr:BootstrapDropDownList ID="ddlLogonRestricted" runat="server"><asp:ListItem Value="-" Text="-" /><asp:ListItem Value="0" Text="Automatic logon with current user name and password" /><asp:ListItem Value="10000" Text="Prompt for user name and password" /><asp:ListItem Value="20000" Text="Automatic logon only in Intranet zone" /><asp:ListItem Value="30000" Text="Anonymous logon" /></tr:BootstrapDropDownList>
