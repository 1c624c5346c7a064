<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TalleRexModuleBase" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%-- The selected user's customers: rows from api/UserCustomers/GetUserCustomers (UserCustomersDataTable), in its cells' order. --%>
<uc:CynedexDataTable ID="TableCustomers" runat="server" ApiUrl="/api/UserCustomers/GetUserCustomers">
  <cdt:Column ID="ColumnUsername" DisplayName="Username" PropertyName="Username" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnFullName" DisplayName="Name" PropertyName="FullName" Sorted="true" />
  <cdt:Column ID="ColumnEmail" DisplayName="E-mail" PropertyName="Email" Sorted="true" />
  <cdt:Column ID="ColumnCompany" DisplayName="Company" PropertyName="CompanyName" Sorted="true" />
  <cdt:Column ID="ColumnRole" DisplayName="Role" PropertyName="RoleID" />
  <cdt:Column ID="ColumnSpaces" DisplayName="Spaces" PropertyName="PackagesNumber" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" PropertyName="StatusID" />
</uc:CynedexDataTable>
