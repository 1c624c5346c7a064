<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeerRolesEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="pnlEdit" runat="server" />
<asp:Panel ID="pnlPeerRoles" runat="server" />
<div id="tblPeerRoles" runat="server"></div>
<div id="rowName" runat="server"></div>
<asp:Label ID="lblName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="nameValidator" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<div id="rowInheritence" runat="server"></div>
<asp:Label ID="lblInheritence" runat="server" Text="Inheritence" />
<tr:SimpleCheckBox ID="chkInheritence" runat="server" />
<div id="rowModules" runat="server"></div>
<tr:PeerRoleModules ID="peerRoleModules" runat="server" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
