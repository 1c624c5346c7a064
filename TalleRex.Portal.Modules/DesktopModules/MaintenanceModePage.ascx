<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.MaintenanceModePage" %>
<asp:Localize ID="locMaintenanceMode" runat="server" Text="Maintenance Mode" />
