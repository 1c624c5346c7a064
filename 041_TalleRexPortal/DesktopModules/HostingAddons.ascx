<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TalleRexModuleBase" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%-- The hosting addons list: its rows come from api/HostingAddons/GetRawHostingAddons (HostingAddonsDataTable), sorted by a column of its data set. --%>
<uc:CynedexDataTable ID="TableAddons" runat="server" ApiUrl="/api/HostingAddons/GetRawHostingAddons">
  <cdt:Column ID="ColumnPlanName" DisplayName="Name" PropertyName="PlanName" Sorted="true" IsDefaultSortColumn="true" />
</uc:CynedexDataTable>
