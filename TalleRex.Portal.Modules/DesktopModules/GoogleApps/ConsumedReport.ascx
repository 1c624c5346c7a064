<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.GoogleApps.ConsumedReport" %>
<asp:Localize ID="locTitle" runat="server" Text="Consumed Report" />
<asp:Literal ID="litOrganizationName" runat="server" Text="Organization Name" />
<asp:Localize ID="locPeriod" runat="server" Text="Period" />
<asp:Literal ID="litMonth" runat="server" Text="Month" />
