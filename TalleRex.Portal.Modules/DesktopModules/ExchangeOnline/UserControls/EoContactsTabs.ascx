<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoContactsTabs" %>
<ul class="nav nav-tabs">
<asp:Repeater ID="dlTabs" runat="server"><ItemTemplate><li class='<%# (string)Eval("Id") == SelectedTab ? "active" : "" %>'><a href='<%# ResolveUrl((string)Eval("Url")) %>'><%# Eval("Name") %></a></li></ItemTemplate></asp:Repeater>
</ul>
