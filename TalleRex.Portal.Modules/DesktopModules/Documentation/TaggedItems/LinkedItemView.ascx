<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.TaggedItems.LinkedItemView" %>
<%@ Register TagPrefix="uc" TagName="NotesLogTabs" Src="~/DesktopModules/Documentation/Notes/NotesLogTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="PasswordsLogTabs" Src="~/DesktopModules/Documentation/Passwords/PasswordsLogTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="CertificatesLogTabs" Src="~/DesktopModules/Documentation/Certificates/CertificatesLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AccessItemsEditor" Src="~/DesktopModules/Documentation/AccessItemsEditor.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:NotesLogTabs ID="tabsNotes" runat="server" SelectedTab="linked_item_view" Visible="false" />
<uc:PasswordsLogTabs ID="tabsPasswords" runat="server" SelectedTab="linked_item_view" Visible="false" />
<uc:CertificatesLogTabs ID="tabCertificates" runat="server" SelectedTab="linked_item_view" Visible="false" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Localize ID="titlePage" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblLinkedItemTypeLabel" runat="server" Text="Linked Item Type Label" />
<asp:Label ID="lblLinkedItemTypeText" runat="server" Text="Linked Item Type Text" />
<asp:Label ID="lblItemValueLabel" runat="server" Text="Item Value Label" />
<asp:Label ID="lblItemValue" runat="server" Text="Item Value" />
<div id="rowCertSubject" runat="server" visible="false">
<asp:Label ID="lblSubject" runat="server" Text="Subject" />
<asp:Label ID="lblSubjectValue" runat="server" Text="Subject Value" />
</div>
<div id="rowCertSubjectAlternativeName" runat="server" visible="false">
<asp:Label ID="lblSubjectAlternativeNames" runat="server" Text="Subject Alternative Names" />
<asp:Label ID="lblSubjectAlternativeNamesValue" runat="server" Text="Subject Alternative Names Value" />
</div>
<div id="rowCertificate" runat="server" visible="false">
<asp:Label ID="lblCertificate" runat="server" Text="Certificate" />
<asp:LinkButton ID="lbShowCertificate" runat="server" OnClick="lbShowCertificate_Click" Text="Download certificate" />
</div>
<div id="rowPassword" runat="server" visible="false">
<asp:Label ID="lblPassword" runat="server" Text="Password" />
<asp:Label ID="lblPasswordValue" runat="server" Text="Password Value" />
<asp:LinkButton ID="lbShowPassword" runat="server" OnClick="lbShowPassword_Click" Text="Show password" />
</div>
<asp:Label ID="lblCreatedBy" runat="server" Text="Created By" />
<asp:Label ID="lblCreatedByValue" runat="server" Text="Created By Value" />
<asp:Label ID="lblCreatedOn" runat="server" Text="Created On" />
<asp:Label ID="lblCreatedOnValue" runat="server" Text="Created On Value" />
<asp:Label ID="lblLastModified" runat="server" Text="Last Modified" />
<asp:Label ID="lblLastModifiedValue" runat="server" Text="Last Modified Value" />
<asp:Label ID="lblUsersTag" runat="server" Text="Users Tag" />
<asp:Label ID="lblUsersTagValue" runat="server" Text="Users Tag Value" />
<div id="rowLocations" runat="server">
<asp:Label ID="lblLocationsTag" runat="server" Text="Locations Tag" />
<asp:Label ID="lblLocationsTagValue" runat="server" Text="Locations Tag Value" />
</div>
<div id="rowDevices" runat="server">
<asp:Label ID="lblDevicesTag" runat="server" Text="Devices Tag" />
<asp:Label ID="lblDevicesTagValue" runat="server" Text="Devices Tag Value" />
</div>
<div id="rowCertExpires" runat="server" visible="false">
<asp:Label ID="lblCertExpires" runat="server" Text="Cert Expires" />
<asp:Label ID="lblCertExpiresValue" runat="server" Text="Cert Expires Value" />
</div>
<asp:Label ID="lblReqAuthorization" runat="server" Text="Req Authorization" />
<asp:Label ID="lblReqAuthorizationValue" runat="server" Text="Req Authorization Value" />
<div id="rowPeerWithAccess" runat="server">
<asp:Label ID="lblPeersWithAccess" runat="server" Text="Peers With Access" />
<uc:AccessItemsEditor ID="peerWithAccess1" runat="server" />
</div>
<tr:SimpleButton ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
