<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.OneDriveStorageUsage" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="OneDrive Storage Usage" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secOneDrivesReport" runat="server" />
<asp:Panel ID="OneDrivesReport" runat="server" />
<asp:GridView ID="gvOneDrives" runat="server" />
<asp:Localize ID="locOneDrives" runat="server" Text="One Drives" />
<asp:Label ID="lblTotalOneDrives" runat="server" Text="Total One Drives" />
<asp:Localize ID="locTotalOneDrivesSize" runat="server" Text="Total One Drives Size" />
<asp:Label ID="lblTotalOneDrivesSize" runat="server" Text="Total One Drives Size" />
<asp:Localize ID="locAverageOneDriveSize" runat="server" Text="Average One Drive Size" />
<asp:Label ID="lblAverageOneDriveSize" runat="server" Text="Average One Drive Size" />
<asp:Localize ID="locTotalItemsNumber" runat="server" Text="Total Items Number" />
<asp:Label ID="lblTotalItemsNumber" runat="server" Text="Total Items Number" />
