<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeerRoles" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:HiddenField ID="YesSelectedID" runat="server" />
<asp:HiddenField ID="NonSelectedID" runat="server" />
<uc:CynedexDataTable ID="TablePeerRoles" runat="server" OnRowCommand="rolesList_OnRowCommand" ApiUrl="/api/PeerRoles/GetPeerRoles">
  <cdt:Actions ID="ActionBtnSetInheritance" Visible="false" />
  <cdt:Column ID="ColumnRolesListName" DisplayName="Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnRolesListUsersCount" DisplayName="Users" />
  <cdt:Column ID="ColumngGvInheritable" DisplayName="Inheritable" Visible="false" />
  <cdt:Column ID="ColumnRolesListCopy" DisplayName="" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnAddItem" runat="server" Text="Add" OnClick="btnAddItem_Click" />
<asp:Button ID="btnSetInheritance" runat="server" Text="Set Inheritance" OnClick="btnSetInheritance_Click" />
