<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.FlotChart" %>
<asp:Panel ID="chart" runat="server" />
<asp:HiddenField ID="viewState" runat="server" />
