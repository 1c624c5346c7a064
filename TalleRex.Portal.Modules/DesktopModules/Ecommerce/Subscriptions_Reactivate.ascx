<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Reactivate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblCanceledAt" runat="server" Text="Canceled At" />
<asp:Label ID="lblCanceledAtValue" runat="server" Text="Canceled At Value" />
<div id="rowNextBillingAt" runat="server"></div>
<asp:Label ID="lblNextBillingAt" runat="server" Text="Next Billing At" />
<asp:TextBox ID="txtNextBillingAt" OnTextChanged="txtNextBillingAt_OnTextChanged" AutoPostBack="true" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredNextBillingAt" runat="server" ControlToValidate="txtNextBillingAt" ErrorMessage="Enter the next billing date" />
<asp:Label ID="lblTerm" runat="server" Text="Term" />
<asp:DropDownList ID="ddlTerm" OnSelectedIndexChanged="ddlTerm_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredTerm" runat="server" ControlToValidate="ddlTerm" ErrorMessage="Select the term" />
<div id="rowQuantity" runat="server">
<asp:Label ID="lblQuantity" runat="server" Text="Quantity" />
<asp:TextBox ID="txtQuantity" OnTextChanged="txtQuantity_OnTextChanged" AutoPostBack="true" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredQuantity" runat="server" ControlToValidate="txtQuantity" ErrorMessage="Enter the quantity" />
<asp:RegularExpressionValidator ID="valRegexQuantity" runat="server" ControlToValidate="txtQuantity" ValidationExpression="\d+" ErrorMessage="Enter a valid quantity" />
</div>
<div id="rowSurcharge" runat="server">
<asp:Label ID="lblSurcharge" runat="server" Text="Surcharge" />
<asp:Label ID="lblSurchargeValue" runat="server" Text="Surcharge Value" />
</div>
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<asp:Label ID="lblPriceValue" runat="server" Text="Price Value" />
<div id="rowPaymentProfile" runat="server">
<asp:Label ID="lblPaymentProfile" runat="server" Text="Payment Profile" />
<asp:DropDownList ID="ddlPaymentProfile" OnSelectedIndexChanged="ddlPaymentProfile_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredPaymentProfile" runat="server" ControlToValidate="ddlPaymentProfile" ErrorMessage="Select the payment profile" />
</div>
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<div id="confilrmDialog" runat="server"></div>
<asp:Label ID="lblConfirmSurcharge" runat="server" Text="Confirm Surcharge" />
<asp:Label ID="lblConfirmNextBillingAt" runat="server" Text="Confirm Next Billing At" />
<asp:Label ID="lblConfirmTerm" runat="server" Text="Confirm Term" />
<asp:Label ID="lblConfirmPrice" runat="server" Text="Confirm Price" />
