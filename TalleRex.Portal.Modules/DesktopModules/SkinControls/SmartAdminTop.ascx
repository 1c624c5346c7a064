<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.SmartAdminTop" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" TagName="NotificationControl" Src="~/DesktopModules/NotificationSystem/NotificationControl.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<img id="imgLogo" runat="server" alt="" />
<div id="pullRight" runat="server">
<tr:NotificationControl ID="notifications" runat="server" />
<asp:Image ID="imgUser" runat="server" />
<asp:LinkButton ID="lnkSignOut" runat="server" OnClick="lnkSignOut_Click"><asp:Localize ID="locSignOut" runat="server" Text="Sign Out" /></asp:LinkButton>
<tr:BootstrapGlobalSearch ID="globalSearch" runat="server" />
</div>
