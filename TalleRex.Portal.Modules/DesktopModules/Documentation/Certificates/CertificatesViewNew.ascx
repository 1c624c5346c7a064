<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.CertificatesViewNew" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:PageTitleControl ID="certificatesPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblDescription" runat="server" Text="Description" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:Label ID="lblCertificate" runat="server" Text="Certificate" />
<asp:FileUpload ID="uploadCert" runat="server" />
<asp:Label ID="lblPassword" runat="server" Text="Password" />
<tr:PasswordControl ID="txtPassword" runat="server" />
<div id="peerAccessMainBlock" runat="server">
<asp:Label ID="lblCertificatePeersTag" runat="server" Text="Certificate Peers Tag" />
<uc:TagSelector ID="peerAccessMain" runat="server" TagType="PeerAccess" />
</div>
<div id="usersTagBlock" runat="server">
<asp:Label ID="lblCertificateUsersTag" runat="server" Text="Certificate Users Tag" />
<uc:TagSelector ID="usersTag" runat="server" TagType="User" />
</div>
<div id="locationsTagBlock" runat="server">
<asp:Label ID="lblCertificateLocationsTag" runat="server" Text="Certificate Locations Tag" />
<uc:TagSelector ID="locationsTag" runat="server" TagType="Location" />
</div>
<div id="devicesTagBlock" runat="server">
<asp:Label ID="lblCertificateDevicesTag" runat="server" Text="Certificate Devices Tag" />
<uc:TagSelector ID="devicesTag" runat="server" TagType="Device" />
</div>
<asp:Label ID="lblCertificateIsPrivate" runat="server" Text="Certificate Is Private" />
<tr:SimpleCheckBox ID="chkIsPrivate" runat="server" />
<asp:Label ID="lblPeersWithAccess" runat="server" Text="Peers With Access" />
<uc:TagSelector ID="peerWithAccess" runat="server" TagType="PeerAccess" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
<asp:ValidationSummary ID="valSummary" runat="server" />
