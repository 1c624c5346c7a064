<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserPasswordsView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PasswordsViewGrid" Src="~/DesktopModules/Documentation/Passwords/PasswordsViewGrid.ascx" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="User Passwords" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:UserTabs ID="UserTabsId" runat="server" />
<uc:PasswordsViewGrid ID="passwordsViewGrid" runat="server" />
