<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.StorageMigrationFolders" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.StorageSpaces.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:StorageMigrationTabs ID="tabs" runat="server" />
<asp:Label ID="lblOrg" runat="server" Text="Org" />
<tr:BootstrapDropDownList ID="ddlOrganization" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="ddlOrganization_OnSelectedIndexChanged" />
<asp:Label ID="lblDestinationService" runat="server" Text="Destination Service" />
<tr:BootstrapDropDownList ID="ddlDestinationServices" runat="server" DataTextField="ServiceName" DataValueField="ServiceID" AutoPostBack="true" OnSelectedIndexChanged="ddlDestinationServices_OnSelectedIndexChanged" />
<asp:Label ID="lblStorageSpace" runat="server" Text="Storage Space" />
<tr:BootstrapDropDownList ID="ddlDestinationSpace" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="ddlDestinationSpace_OnSelectedIndexChanged" />
<tr:SimpleMessageBox ID="WizardMessageBox" runat="server" />
<div id="ArchivesPanel" runat="server"></div>
<asp:Localize ID="descriptionArchiveWizard" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server">
  <cdt:Column ID="ColumnSelect" Checked="true" />
  <cdt:Column ID="ColumnFolder" DisplayName="Folder" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnUncPath" DisplayName="UNC Path" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" />
</uc:CynedexDataTable>
<asp:Localize ID="locOrgFolders" runat="server" Text="Org Folders" />
<tr:SimpleButton ID="btnStep1" runat="server" Text="Step 1" OnClick="btnStep1_Click" />
<tr:SimpleButton ID="btnStep2" runat="server" Text="Step 2" OnClick="btnStep2_Click" />
