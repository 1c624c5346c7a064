<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.MailboxesSpaceReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblEmailToNotify" runat="server" Text="Email To Notify" />
<asp:TextBox ID="txtEmailToNotify" runat="server" />
<tr:SimpleCheckBox ID="cbIncludeAllMailboxes" runat="server" />
<asp:Label ID="lblUsageTreshold" runat="server" Text="Usage Treshold" />
<asp:TextBox ID="txtUsageTreshold" runat="server" />
<asp:CompareValidator ID="valUsageTreshold" runat="server" ControlToValidate="txtUsageTreshold" Operator="DataTypeCheck" Type="String" ErrorMessage="Enter a valid usage threshold" />
