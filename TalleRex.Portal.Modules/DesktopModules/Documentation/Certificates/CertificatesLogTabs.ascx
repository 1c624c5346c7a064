<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.CertificatesLogTabs" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<ul class="nav nav-tabs">
<asp:Repeater ID="dlTabs" runat="server"><ItemTemplate><li class='<%# (string)Eval("Id") == SelectedTab ? "active" : "" %>'><a href='<%# Eval("Url") %>'><%# Eval("Name") %></a></li></ItemTemplate></asp:Repeater>
</ul>
