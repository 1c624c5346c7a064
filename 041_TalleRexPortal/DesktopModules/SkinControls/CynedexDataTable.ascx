<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.CynedexDataTable" %>
<asp:HiddenField ID="CurrentState" runat="server" />
<asp:HiddenField ID="CurrentInnerState" runat="server" />
<asp:HiddenField ID="CynedexDataTableComand" runat="server" />
<div id="PanelHeader" runat="server"></div>
<asp:Panel ID="FilterColumnPanel" runat="server" />
<asp:Panel ID="FilterColumnRightPanel" runat="server" />
<asp:Panel ID="ActionsPanel" runat="server" />
<asp:TableHeaderRow ID="dataTableHeader" runat="server" />
