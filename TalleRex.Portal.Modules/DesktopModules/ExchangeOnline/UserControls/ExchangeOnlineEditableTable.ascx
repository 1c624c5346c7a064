<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineEditableTable" %>
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="HeadText" runat="server" />
<asp:TextBox ID="AddEmailTextBox" runat="server" />
<asp:Button ID="AddEmailButton" runat="server" Text="Add" OnClick="AddValueById" />
<asp:Repeater ID="Rep" runat="server"><ItemTemplate><div><%# Eval("Text") %> <asp:Button ID="RemoveButton" runat="server" Text='<%# Eval("RemoveButtonName") ?? "Remove" %>' CommandArgument='<%# Eval("Id") %>' OnClick="RemoveValueById" /></div></ItemTemplate></asp:Repeater>
