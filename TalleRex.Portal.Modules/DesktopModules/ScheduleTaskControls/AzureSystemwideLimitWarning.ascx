<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AzureSystemwideLimitWarningView" %>
<asp:Label ID="lblEmails" runat="server" Text="Emails" />
<asp:TextBox ID="txtEmails" runat="server" />
