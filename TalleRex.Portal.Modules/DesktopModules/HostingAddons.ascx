<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.HostingAddons" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%-- The hosting addons list: its rows come from api/HostingAddons/GetRawHostingAddons (HostingAddonsDataTable), sorted by a column of its data set. --%>
<uc:CynedexDataTable ID="TableAddons" runat="server" ApiUrl="/api/HostingAddons/GetRawHostingAddons">
  <cdt:Column ID="ColumnPlanName" DisplayName="Name" PropertyName="PlanName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEcommerce" DisplayName="E-commerce" />
  <cdt:Column ID="ColumnCopy" DisplayName="" />
  <cdt:Column ID="ColumnSpaces" DisplayName="Spaces" />
  <cdt:Column ID="ColumnAvailableForTenants" DisplayName="Available for Tenants" />
</uc:CynedexDataTable>
