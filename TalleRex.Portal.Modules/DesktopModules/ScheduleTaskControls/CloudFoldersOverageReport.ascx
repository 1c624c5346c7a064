<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.CloudFoldersOverageReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
<asp:Label ID="lblIncludeSharedFolders" runat="server" Text="Include Shared Folders" />
<tr:SimpleCheckBox ID="chkIncludeSharedFolders" runat="server" />
<asp:Label ID="lblIncludePersonalFolders" runat="server" Text="Include Personal Folders" />
<tr:SimpleCheckBox ID="chkIncludePersonalFolders" runat="server" />
