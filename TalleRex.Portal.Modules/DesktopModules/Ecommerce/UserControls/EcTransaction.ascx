<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.EcTransaction" %>
<asp:Label ID="lblId" runat="server" Text="Id" />
<asp:Label ID="lblIdValue" runat="server" Text="Id Value" />
<asp:Label ID="lblAuthCode" runat="server" Text="Auth Code" />
<asp:Label ID="lblAuthCodeValue" runat="server" Text="Auth Code Value" />
<asp:Label ID="lblAmount" runat="server" Text="Amount" />
<asp:Label ID="lblAmountValue" runat="server" Text="Amount Value" />
<asp:Label ID="lblResponseReason" runat="server" Text="Response Reason" />
<asp:Label ID="lblResponseReasonValue" runat="server" Text="Response Reason Value" />
<asp:Label ID="lblSubmitTime" runat="server" Text="Submit Time" />
<asp:Label ID="lblSubmitTimeValue" runat="server" Text="Submit Time Value" />
<asp:Label ID="lblStatus" runat="server" Text="Status" />
<asp:Label ID="lblStatusValue" runat="server" Text="Status Value" />
