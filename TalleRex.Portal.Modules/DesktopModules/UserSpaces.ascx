<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TalleRexModuleBase" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%-- The selected user's hosting spaces: rows from api/UserSpaces/GetUserSpaces (UserSpacesDataTable). --%>
<uc:CynedexDataTable ID="TableSpaces" runat="server" ApiUrl="/api/UserSpaces/GetUserSpaces">
  <cdt:Column ID="ColumnPackageName" DisplayName="Space" />
  <cdt:Column ID="ColumnServerName" DisplayName="Server" PropertyName="ServerName" />
  <cdt:Column ID="ColumnPurchaseDate" DisplayName="Created" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" />
  <cdt:Column ID="ColumnIsEcommerceManaged" DisplayName="E-Commerce" PropertyName="IsEcommerceManaged" />
</uc:CynedexDataTable>
