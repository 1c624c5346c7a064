<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.PaymentProfiles_OfflinePayment" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<table><tr id="rowPaymentProfile" runat="server"><td></td></tr></table>
<asp:Label ID="lblPaymentProfile" runat="server" Text="Payment Profile" />
<asp:DropDownList ID="ddlPaymentProfile" runat="server" DataTextField="Caption" DataValueField="Id" />
<table><tr id="rowNextBillingAt" runat="server"><td></td></tr></table>
<asp:Label ID="lblAmount" runat="server" Text="Amount" />
<asp:TextBox ID="txtAmount" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAmount" runat="server" ControlToValidate="txtAmount" ErrorMessage="Enter the amount" />
<asp:RegularExpressionValidator ID="valRegexAmount" runat="server" ControlToValidate="txtAmount" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid amount" />
<table><tr id="Tr1" runat="server"><td></td></tr></table>
<asp:Label ID="lblComment" runat="server" Text="Comment" />
<asp:TextBox ID="txtComment" runat="server" />
<asp:Label ID="lblAttachment" runat="server" Text="Attachment" />
<tr:FileUpload ID="fileAttachment" runat="server" />
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
