<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.StorageMigrationArchiving" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.StorageSpaces.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:StorageMigrationTabs ID="tabs" runat="server" />
<asp:Label ID="lblStorageSpace" runat="server" Text="Storage Space" />
<tr:BootstrapDropDownList ID="ddlStorageSpace" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStorageSpace_OnSelectedIndexChanged" />
<tr:SimpleMessageBox ID="WizardMessageBox" runat="server" />
<div id="ArchivesPanel" runat="server"></div>
<asp:Localize ID="descriptionArchiveWizard" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server">
  <cdt:Column ID="ColumnSelect" Checked="true" />
  <cdt:Column ID="ColumnOrganization" DisplayName="Organization" PropertyName="OrganizationName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" PropertyName="StepsDone" Sorted="true" />
</uc:CynedexDataTable>
<asp:Localize ID="locOrgs" runat="server" Text="Orgs" />
<tr:SimpleButton ID="btnStep1" runat="server" Text="Step 1" OnClick="btnStep1_Click" />
<tr:SimpleButton ID="btnStep2" runat="server" Text="Step 2" OnClick="btnStep2_Click" />
