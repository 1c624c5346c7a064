<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.EcommerceCreditLimitExceedView" %>
<asp:Label ID="lblSendToAdmin" runat="server" Text="Send To Admin" />
<asp:CheckBox ID="chkSendToAdmin" Text="Send To Admin" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
