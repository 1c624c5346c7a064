<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TalleRexModuleBase" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%-- A space's home: its organizations, rows from api/Organizations/GetOrganizationsPaged (OrganizationsDataTable) for the SpaceID of the page's address. --%>
<uc:CynedexDataTable ID="TableOrganizations" runat="server" ApiUrl="/api/Organizations/GetOrganizationsPaged">
  <cdt:Column ID="ColumnOrganizationId" DisplayName="ID" PropertyName="OrganizationID" Sorted="true" />
  <cdt:Column ID="ColumnItemName" DisplayName="Name" PropertyName="ItemName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnDefault" DisplayName="Default" PropertyName="IsDefault" />
  <cdt:Column ID="ColumnActions" DisplayName="" PropertyName="" />
</uc:CynedexDataTable>
