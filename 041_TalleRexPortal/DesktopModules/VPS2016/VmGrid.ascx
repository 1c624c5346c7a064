<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.VmGrid" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="VmActions" Src="~/DesktopModules/VPS2016/UserControls/VmActions.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server">
  <cdt:Actions ID="ActionCreate" />
  <cdt:Actions ID="ActionImport" />
  <cdt:Actions ID="ActionReplication" />
  <cdt:Column PropertyName="ItemName" />
  <cdt:Column PropertyName="Username" />
  <cdt:Column PropertyName="PackageName" />
  <cdt:Column PropertyName="StorageSpaceName" />
  <cdt:Column PropertyName="ExternalIP" />
  <cdt:Column PropertyName="IPAddress" />
  <cdt:Column PropertyName="Replication" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnCreate" runat="server" OnClick="btnCreate_Click" />
<tr:SimpleButton ID="btnImport" runat="server" OnClick="btnImport_Click" />
<tr:SimpleButton ID="btnReplicaStates" runat="server" OnClick="btnReplicaStates_Click" />
<asp:HiddenField ID="Mid" OnLoad="Mid_Load" runat="server" />
<asp:HiddenField ID="ReplicationVisibility" OnLoad="ReplicationVisibility_Load" runat="server" />
<uc:VmActions ID="actions" runat="server" OnActionFinished="actions_ActionFinished" />
