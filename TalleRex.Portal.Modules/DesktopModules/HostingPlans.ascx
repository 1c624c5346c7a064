<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.HostingPlans" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%-- The hosting plans list: its rows come from api/HostingPlans/GetRawHostingPlans (HostingPlansDataTable), sorted by a column of its data set. --%>
<uc:CynedexDataTable ID="TablePlans" runat="server" ApiUrl="/api/HostingPlans/GetRawHostingPlans">
  <cdt:Column ID="ColumnPlanName" DisplayName="Name" PropertyName="PlanName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEcommerce" DisplayName="E-commerce" />
  <cdt:Column ID="ColumnCopy" DisplayName="" />
  <cdt:Column ID="ColumnServer" DisplayName="Server" />
  <cdt:Column ID="ColumnSpaces" DisplayName="Spaces" />
  <cdt:Column ID="ColumnAvailableForTenants" DisplayName="Available for Tenants" />
</uc:CynedexDataTable>
