<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineStorageUsageBreakdown" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Exchange Online Storage Usage Breakdown" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secMailboxesReport" runat="server" />
<asp:Panel ID="MailboxesReport" runat="server" />
<asp:GridView ID="gvMailboxes" runat="server" />
<asp:Localize ID="locTotalMailboxes" runat="server" Text="Total Mailboxes" />
<asp:Label ID="lblTotalMailboxes" runat="server" Text="Total Mailboxes" />
<asp:Localize ID="locTotalMailboxItems" runat="server" Text="Total Mailbox Items" />
<asp:Label ID="lblTotalMailboxItems" runat="server" Text="Total Mailbox Items" />
<asp:Localize ID="locTotalMailboxesSize" runat="server" Text="Total Mailboxes Size" />
<asp:Label ID="lblTotalMailboxSize" runat="server" Text="Total Mailbox Size" />
<asp:Localize ID="locTotalLitigationMailboxesSize" runat="server" Text="Total Litigation Mailboxes Size" />
<asp:Label ID="lblTotalLitigationMailboxSize" runat="server" Text="Total Litigation Mailbox Size" />
<asp:Localize ID="locTotalArchivingMailboxesSize" runat="server" Text="Total Archiving Mailboxes Size" />
<asp:Label ID="lblTotalArchivingMailboxSize" runat="server" Text="Total Archiving Mailbox Size" />
<asp:Localize ID="Localize1" runat="server" />
<asp:Label ID="lblAverageMailboxSize" runat="server" Text="Average Mailbox Size" />
