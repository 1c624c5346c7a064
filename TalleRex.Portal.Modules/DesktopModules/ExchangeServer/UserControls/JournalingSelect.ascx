<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.JournalingSelect" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleCheckBox ID="chkEnableJournaling" runat="server" />
<div id="rowJournaling" runat="server">
<asp:Label ID="locJournalingRule" runat="server" Text="Journaling Rule" />
<tr:BootstrapDropDownList ID="ddlJournalingRules" runat="server" DataTextField="DisplayName" DataValueField="AccountId" />
<asp:Label ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="ddlJournalingScope" runat="server" />
</div>
