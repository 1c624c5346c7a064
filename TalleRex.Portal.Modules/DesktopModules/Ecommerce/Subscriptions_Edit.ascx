<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Edit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionsBriefInfo" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionsBriefInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionTab" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ImageUpload" Src="~/DesktopModules/UserControls/ImageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="PaymentProfilePopup" Src="~/DesktopModules/ExchangeServer/UserControls/PaymentProfilePopup.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls.Locations" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:SubscriptionsBriefInfo ID="briefInfo" runat="server" />
<uc:SubscriptionTab ID="subscripitonTab" runat="server" SelectedTab="subscriptions_edit" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:SimpleButton ID="btnOfflinePayment" runat="server" Text="Offline Payment" OnClick="btnOfflinePayment_Click" />
<tr:SimpleButton ID="btnAdjustBalance" runat="server" Text="Adjust Balance" OnClick="btnAdjustBalance_Click" />
<tr:SimpleButton ID="btnRefund" runat="server" Text="Refund" OnClick="btnRefund_Click" />
<tr:SimpleButton ID="btnReactivate" runat="server" Text="Reactivate" OnClick="btnReactivate_Click" />
<tr:SimpleButton ID="btnCancelSubscription" runat="server" Text="Cancel Subscription" OnClick="btnCancelSubscription_Click" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblDescription" runat="server" Text="Description" />
<uc:ImageUpload ID="imgProduct" runat="server" />
<asp:Label ID="lblProductDescription" runat="server" Text="Product Description" />
<asp:Label ID="lblTerm" runat="server" Text="Term" />
<asp:Label ID="lblTermValue" runat="server" Text="Term Value" />
<asp:LinkButton ID="btnChangeTerm" OnClick="btnChangeTerm_OnClick" runat="server" Text="Change term" />
<div id="rowQuantity" runat="server">
<asp:Label ID="lblQuantity" runat="server" Text="Quantity" />
<asp:Label ID="lblQuantityValue" runat="server" Text="Quantity Value" />
<asp:LinkButton ID="btnChangeQuantity" OnClick="btnChangeQuantity_OnClick" runat="server" Text="Change quantity" />
</div>
<div id="rowUnitPrice" runat="server" visible="false">
<asp:Label ID="lblUnitPrice" runat="server" Text="Unit Price" />
<div id="divUnitPriceReadonly" runat="server">
<asp:Label ID="lblUnitPriceValue" runat="server" Text="Unit Price Value" />
<asp:LinkButton ID="linkOverrideUnitPrice" OnClick="linkOverrideUnitPrice_OnClick" runat="server" Text="Override unit price" />
</div>
<div id="divUnitPriceEditable" runat="server" visible="false">
<asp:TextBox ID="txtOverriddenUnitPrice" runat="server" />
<asp:LinkButton ID="linkOverrideUnitPriceOk" OnClick="linkOverrideUnitPriceOk_OnClick" runat="server" Text="OK" />
<asp:LinkButton ID="linkOverrideUnitPriceCancel" OnClick="linkOverrideUnitPriceCancel_OnClick" runat="server" Text="Cancel" />
<asp:LinkButton ID="linkOverrideUnitPriceReset" OnClick="linkOverrideUnitPriceReset_OnClick" runat="server" Text="Reset" />
</div>
</div>
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<div id="divPriceReadonly" runat="server">
<asp:Label ID="lblPriceValue" runat="server" Text="Price Value" />
<asp:LinkButton ID="linkOverridePrice" OnClick="linkOverridePrice_OnClick" runat="server" Text="Override price" />
</div>
<div id="divPriceEditable" runat="server" visible="false">
<asp:TextBox ID="txtOverriddenPrice" runat="server" />
<asp:LinkButton ID="linkOverridePriceOk" OnClick="linkOverridePriceOk_OnClick" runat="server" Text="OK" />
<asp:LinkButton ID="linkOverridePriceCancel" OnClick="linkOverridePriceCancel_OnClick" runat="server" Text="Cancel" />
<asp:LinkButton ID="linkOverridePriceReset" OnClick="linkOverridePriceReset_OnClick" runat="server" Text="Reset" />
</div>
<div id="rowTotalRevenue" runat="server" visible="false">
<asp:Label ID="lblTotalRevenue" runat="server" Text="Total Revenue" />
<asp:Label ID="lblTotalRevenueValue" runat="server" Text="Total Revenue Value" />
</div>
<div id="rowCurrentBalance" runat="server">
<asp:Label ID="lblCurrentBalance" runat="server" Text="Current Balance" />
<asp:Label ID="lblCurrentBalanceValue" runat="server" Text="Current Balance Value" />
</div>
<div id="rowPaymentProfile" runat="server">
<asp:Label ID="lblPaymentProfile" runat="server" Text="Payment Profile" />
<asp:DropDownList ID="ddlPaymentProfile" OnSelectedIndexChanged="ddlPaymentProfile_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredPaymentProfile" runat="server" ControlToValidate="ddlPaymentProfile" ErrorMessage="Select the payment profile" />
<uc:PaymentProfilePopup ID="paymentProfilePopup" OnProfileUpdatedWithError="paymentProfilePopup_OnProfileUpdatedWithError" OnProfileUpdatedSuccess="paymentProfilePopup_OnProfileUpdatedSuccess" runat="server" />
</div>
<div id="rowNextBillingAt" runat="server">
<asp:Label ID="lblNextBillingAt" runat="server" Text="Next Billing At" />
<asp:Label ID="lblNextBillingAtValue" runat="server" Text="Next Billing At Value" />
</div>
<div id="rowCanceled" runat="server">
<asp:Label ID="lblCanceledValue" runat="server" Text="Canceled Value" />
<asp:LinkButton ID="btnDoNotCancel" runat="server" OnClick="btnDoNotCancel_Click" Text="Do not cancel" />
</div>
<tr:CollapsiblePanel ID="secBillingAddress" runat="server" />
<asp:Panel ID="pnlBillingAddress" runat="server">
<tr:LocationAddress ID="locationAddress" runat="server" />
<asp:Label ID="lblBillingEmail" runat="server" Text="Billing Email" />
<tr:EmailControl ID="txtBillingEmail" runat="server" />
</asp:Panel>
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
