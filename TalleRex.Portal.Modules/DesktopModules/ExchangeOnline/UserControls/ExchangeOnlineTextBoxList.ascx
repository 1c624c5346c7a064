<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineTextBoxList" %>
<asp:Repeater ID="Rep" runat="server"><ItemTemplate><%# Eval("Value") %> <asp:TextBox ID="txtValue" runat="server" Text='<%# Eval("Text") %>' /></ItemTemplate></asp:Repeater>
