<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AccountStatementView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblSendToAdmin" runat="server" Text="Send To Admin" />
<tr:SimpleCheckBox ID="chkSendToAdmin" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmails" runat="server" />
