<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ServerMachineField" %>
<asp:UpdatePanel ID="ServerMachinesMainUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:ListBox ID="ddlServerMachines" runat="server" OnSelectedIndexChanged="ddlServerMachines_SelectedIndexChanged" AutoPostBack="true" />
<asp:HiddenField ID="hidError" runat="server" />
