<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.ComponentsVersionCompare" %>
<asp:Label ID="lblMailFrom" runat="server" Text="Mail From" />
<asp:TextBox ID="txtMailFrom" runat="server" />
<asp:RegularExpressionValidator ID="mailFromRegExValidator" runat="server" ControlToValidate="txtMailFrom" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid sender e-mail address" />
<asp:Label ID="lblMailSubject" runat="server" Text="Mail Subject" />
<asp:TextBox ID="txtMailSubject" runat="server" />
<asp:Label ID="lblMailBody" runat="server" Text="Mail Body" />
<asp:TextBox ID="txtMailBody" runat="server" />
