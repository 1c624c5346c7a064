<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDynamicDistributionGroups" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="dynamicDistributionListsDataTable" runat="server" OnRowCommand="dynamicDistributionListsDataTable_RowCommand" ApiUrl="/api/EoDynamicDistributionGroups/GetExchangeOnlineDynamicDistributionGroups">
  <cdt:CustomFilters FiltersBlockId="eoDynamicDistributionGroupsFilters" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" PropertyName="DisplayName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEmailAddress" DisplayName="E-mail Address" PropertyName="EmailAddress" Sorted="true" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<div id="eoDynamicDistributionGroupsFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
</div>
<tr:SimpleButton ID="btnCreateNewDynamicDistributionList" OnLoad="btnCreateNewDynamicDistributionList_OnLoad" runat="server" Text="Create Dynamic Distribution List" OnClick="btnCreateNewDynamicDistributionList_Click" />
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
