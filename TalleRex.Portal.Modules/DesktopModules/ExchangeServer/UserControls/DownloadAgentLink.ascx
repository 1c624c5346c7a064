<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.DownloadAgentLink" %>
<asp:HyperLink ID="hypDownloadAgent" runat="server" />
