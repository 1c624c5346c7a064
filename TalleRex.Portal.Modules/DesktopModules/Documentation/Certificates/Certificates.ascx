<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.Certificates" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="DocActions" Src="~/DesktopModules/Documentation/DocActions.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="CertificatesDataTable" OnRowCommand="CertificatesDataTable_OnRowCommand" runat="server">
  <cdt:Actions ID="peerAccessMainFilterAction" />
  <cdt:Actions ID="usersPeersFilterAction" />
  <cdt:Actions ID="locationsFilterAction" />
  <cdt:Actions ID="devicesFilterAction" />
  <cdt:Column ID="ColumnSelect" Checked="true" />
  <cdt:Column ID="ColumnCertificate" DisplayName="Certificate" PropertyName="Description" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnSubject" DisplayName="Subject" PropertyName="Subject" Sorted="true" />
  <cdt:Column ID="ColumnSubjectAlternativeNames" DisplayName="Subject Alternative Names" />
  <cdt:Column ID="ColumnTags" DisplayName="Tags" />
  <cdt:Column ID="ColumnCreatedDate" DisplayName="Created" PropertyName="CreatedDate" Sorted="true" />
  <cdt:Column ID="ColumnUpdatedDate" DisplayName="Updated" PropertyName="UpdatedDate" Sorted="true" />
  <cdt:Column ID="ColumnIsPrivate" DisplayName="Private" PropertyName="IsPrivate" Sorted="true" />
  <cdt:Column ID="ColumnIsDisabled" DisplayName="Disabled" PropertyName="DeletedAt" Sorted="true" />
  <cdt:Column ID="ColumnExpires" DisplayName="Expires" PropertyName="Expires" Sorted="true" />
  <cdt:Column ID="ColumnActions" DisplayName="Actions" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Certificates" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnAddCertificate" OnClick="btnAddCertificate_OnClick" runat="server" Text="Add Certificate" />
<uc:TagSelector ID="peerAccessMain" runat="server" TagType="PeerAccess" />
<uc:TagSelector ID="usersPeersFilter" runat="server" TagType="User" />
<uc:TagSelector ID="locationsFilter" runat="server" TagType="Location" />
<uc:TagSelector ID="devicesFilter" runat="server" TagType="Device" />
<uc:DocActions ID="actions" runat="server" CheckboxesName="SelectedVmIds" MessageBoxId="messageBox" LinkedItemType="Certificate" />
<tr:SimpleCheckBox ID="ShowDeleted" runat="server" />
