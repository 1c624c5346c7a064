<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.PeerEditTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
