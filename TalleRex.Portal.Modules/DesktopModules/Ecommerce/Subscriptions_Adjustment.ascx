<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Adjustment" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<div id="Tr2" runat="server"></div>
<asp:Label ID="lblCurrentBalance" runat="server" Text="Current Balance" />
<asp:Label ID="lblCurrentBalanceValue" runat="server" Text="Current Balance Value" />
<asp:Label ID="lblAdjustmenType" runat="server" Text="Adjustmen Type" />
<tr:BootstrapDropDownList ID="ddlAdjustmenType" runat="server"><asp:ListItem Value="" Text="Select Type" /><asp:ListItem Value="1" Text="Credit" /><asp:ListItem Value="2" Text="Debit" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequriredCustomerType" runat="server" ControlToValidate="ddlAdjustmenType" ErrorMessage="Select the adjustment type" />
<div id="rowNextBillingAt" runat="server"></div>
<asp:Label ID="lblAmount" runat="server" Text="Amount" />
<asp:TextBox ID="txtAmount" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAmount" runat="server" ControlToValidate="txtAmount" ErrorMessage="Enter the amount" />
<asp:RegularExpressionValidator ID="valRegexAmount" runat="server" ControlToValidate="txtAmount" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid amount" />
<div id="Tr1" runat="server"></div>
<asp:Label ID="lblComment" runat="server" Text="Comment" />
<asp:TextBox ID="txtComment" runat="server" />
<asp:Label ID="lblAttachment" runat="server" Text="Attachment" />
<tr:FileUpload ID="fileAttachment" runat="server" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
