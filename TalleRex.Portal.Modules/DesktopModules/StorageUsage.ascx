<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SharePointOnlineStorageUsage" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secSiteCollectionsReport" runat="server" />
<asp:Panel ID="siteCollectionsReport" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnRecalculateDiscSpace" runat="server" Text="Recalculate Disk Space" OnClick="btnRecalculateDiscSpace_Click" />
<asp:Localize ID="locTotalboxItems" runat="server" Text="Totalbox Items" />
<asp:Label ID="lblTotalItems" runat="server" Text="Total Items" />
<asp:Localize ID="locTotalMailboxesSize" runat="server" Text="Total Mailboxes Size" />
<asp:Label ID="lblTotalSize" runat="server" Text="Total Size" />
<asp:Localize ID="locTotalSpaceAvailable" runat="server" Text="Total Space Available" />
<asp:Label ID="lblTotalAvailable" runat="server" Text="Total Available" />
