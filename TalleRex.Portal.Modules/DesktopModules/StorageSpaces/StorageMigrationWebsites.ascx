<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.StorageMigrationWebsites" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.StorageSpaces.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:StorageMigrationTabs ID="tabs" runat="server" />
<asp:Label ID="lblUser" runat="server" Text="User" />
<tr:BootstrapDropDownList ID="ddlUser" runat="server" DataTextField="Text" DataValueField="Id" OnSelectedIndexChanged="ddlUser_OnSelectedIndexChanged" AutoPostBack="true" />
<asp:Label ID="lblStorageSpace" runat="server" Text="Storage Space" />
<tr:BootstrapDropDownList ID="ddlDestinationSpace" runat="server" DataTextField="Name" DataValueField="Id" OnSelectedIndexChanged="ddlDestinationSpace_OnSelectedIndexChanged" AutoPostBack="true" />
<asp:Label ID="lblDestinationService" runat="server" Text="Destination Service" />
<tr:BootstrapDropDownList ID="ddlDestinationServices" runat="server" DataTextField="Text" DataValueField="Id" OnSelectedIndexChanged="ddlDestinationServices_OnSelectedIndexChanged" AutoPostBack="true" />
<tr:SimpleMessageBox ID="WizardMessageBox" runat="server" />
<div id="ArchivesPanel" runat="server"></div>
<asp:Localize ID="descriptionArchiveWizard" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server">
  <cdt:Column ID="ColumnSelect" Checked="true" />
  <cdt:Column ID="ColumnWebsite" DisplayName="Web Site" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnContentPath" DisplayName="Content Path" PropertyName="ContentPath" Sorted="true" />
  <cdt:Column ID="ColumnLogsPath" DisplayName="Logs Path" PropertyName="LogsPath" Sorted="true" />
  <cdt:Column ID="ColumnDataPath" DisplayName="Data Path" PropertyName="DataPath" Sorted="true" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" />
</uc:CynedexDataTable>
<asp:Localize ID="locOrgFolders" runat="server" Text="Org Folders" />
<tr:SimpleButton ID="btnCreateStruct" runat="server" Text="Create Structure" OnClick="btnCreateStruct_Click" />
<tr:SimpleButton ID="btnCopyContent" runat="server" Text="Copy Content" OnClick="btnCopyContent_OnClick" />
<tr:SimpleButton ID="btnCopyData" runat="server" Text="Copy Data" OnClick="btnCopyData_OnClick" />
<tr:SimpleButton ID="btnCopyLogs" runat="server" Text="Copy Logs" OnClick="btnCopyLogs_OnClick" />
<tr:SimpleButton ID="btnSwitchUp" runat="server" Text="Switch Over" OnClick="btnSwitchUp_Click" />
<tr:SimpleButton ID="btnMoveOnNewService" runat="server" Text="Move to New Service" OnClick="btnMoveOnNewService_Click" />
