<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.AccessItemsEditor" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<div id="pnlTagSelector" runat="server">
<uc:TagSelector ID="peerWithAccess" runat="server" TagType="PeerAccess" />
<tr:BootstrapDropDownList ID="ddlPeriod" runat="server" />
</div>
<div id="pnlButtons" runat="server">
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<tr:SimpleButton ID="bntDeleteSelected" runat="server" Text="Delete Selected" OnClick="bntDeleteSelected_Click" />
<tr:SimpleButton ID="btnUpdateSelected" runat="server" Text="Update Selected" OnClick="btnUpdateSelected_Click" />
</div>
<table><tr><td id="cellSelectAll" runat="server"></td></tr></table>
<asp:CheckBox ID="chkSelectAll" Text="Select All" runat="server" OnCheckedChanged="chkSelectAll_CheckedChanged" AutoPostBack="true" />
<table><tr><td id="cellActions" runat="server"></td></tr></table>
<asp:ListView ID="lvItems" runat="server" OnItemCommand="lvItems_ItemCommand">
  <LayoutTemplate><table><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></table></LayoutTemplate>
  <ItemTemplate><tr><td><asp:CheckBox ID="chkSelectItem" Text="Select" runat="server" /><asp:HiddenField ID="hdnId" runat="server" Value='<%# Eval("userId") %>' /></td><td><%# Eval("UserName") %></td><td><%# Eval("dt") %></td><td><asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("userId") %>' Text="Delete" /></td></tr></ItemTemplate>
</asp:ListView>
