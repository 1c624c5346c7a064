<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Refund" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<div id="rowPaymentProfile" runat="server"></div>
<asp:Label ID="lblPaymentProfile" runat="server" Text="Payment Profile" />
<asp:DropDownList ID="ddlPaymentProfile" runat="server" DataTextField="Text" DataValueField="ProfileId" />
<div id="rowNextBillingAt" runat="server"></div>
<asp:Label ID="lblAmount" runat="server" Text="Amount" />
<asp:TextBox ID="txtAmount" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAmount" runat="server" ControlToValidate="txtAmount" ErrorMessage="Enter the amount" />
<asp:RegularExpressionValidator ID="valRegexAmount" runat="server" ControlToValidate="txtAmount" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid amount" />
<div id="Tr1" runat="server"></div>
<asp:Label ID="lblComment" runat="server" Text="Comment" />
<asp:TextBox ID="txtComment" runat="server" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
