<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.MSCloudAgreementView" %>
<asp:Label ID="lblPortalHost" runat="server" Text="Portal Host" />
<asp:TextBox ID="txtPortalUrl" runat="server" />
