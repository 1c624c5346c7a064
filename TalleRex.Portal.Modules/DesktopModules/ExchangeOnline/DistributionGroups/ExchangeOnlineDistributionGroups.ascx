<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.DistributionGroups.ExchangeOnlineDistributionGroups" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DistributionListsImport" Src="~/DesktopModules/ExchangeOnline/UserControls/DistributionListsImport.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server" OnRowCommand="gvLists_RowCommand" ApiUrl="/api/EoDistributionGroups/GetDistributionGroupsPaged">
  <cdt:Actions ID="ActionExport"><Content><tr:SimpleButton ID="btnExport" runat="server" Text="Export to Excel" OnClick="ExportToExcel_OnClick" /></Content></cdt:Actions>
  <cdt:CustomFilters FiltersBlockId="eoDistributionGroupsFilters" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" PropertyName="DisplayName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEmailAddress" DisplayName="E-mail Address" PropertyName="EmailAddress" Sorted="true" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<div id="eoDistributionGroupsFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<asp:HiddenField ID="EditUrlValue" OnLoad="EditUrlValue_Load" runat="server" />
</div>
<tr:SimpleButton ID="btnCreateList" runat="server" Text="Create List" OnClick="btnCreateList_Click" />
<uc:DistributionListsImport ID="btnDistributionListsImport" OnImportFinished="btnDistributionListsImport_OnImportFinished" runat="server" />
