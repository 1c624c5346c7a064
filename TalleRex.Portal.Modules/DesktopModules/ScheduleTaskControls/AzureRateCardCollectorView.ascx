<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AzureRateCardCollectorView" %>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:Label ID="lblNotifyOnFail" runat="server" Text="Notify On Fail" />
<asp:CheckBox ID="chkNotifyOnFail" Text="Notify On Fail" runat="server" />
<asp:Label ID="lblNotifyOnSuccess" runat="server" Text="Notify On Success" />
<asp:CheckBox ID="chkNotifyOnSuccess" Text="Notify On Success" runat="server" />
