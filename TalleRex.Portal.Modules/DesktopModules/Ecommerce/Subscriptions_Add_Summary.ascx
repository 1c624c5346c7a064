<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Add_Summary" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls.Locations" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Wizard ID="wizard" runat="server" DisplaySideBar="false" DisplayCancelButton="true" OnNextButtonClick="wizard_NextButtonClick" OnFinishButtonClick="wizard_FinishButtonClick" OnCancelButtonClick="btnCancel_OnClick">
<FinishNavigationTemplate><asp:Button ID="btnPrevious" runat="server" CommandName="MovePrevious" Text="Previous" CausesValidation="false" /><asp:Button ID="btnFinish" runat="server" CommandName="MoveComplete" Text="Finish" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_OnClick" /></FinishNavigationTemplate>
<WizardSteps>
<asp:WizardStep ID="stepBillingAddress" runat="server">
<tr:CollapsiblePanel ID="secBillingAddress" runat="server" />
<asp:Panel ID="pnlBillingAddress" runat="server" />
<tr:LocationAddress ID="locationAddress" runat="server" />
<asp:Label ID="lblBillingEmail" runat="server" Text="Billing Email" />
<tr:EmailControl ID="txtBillingEmail" runat="server" />
</asp:WizardStep>
<asp:WizardStep ID="stepSummary" runat="server" StepType="Finish">
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<div id="rowPaymentProfile" runat="server">
<asp:Label ID="lblPaymentProfile" runat="server" Text="Payment Profile" />
<asp:DropDownList ID="ddlPaymentProfile" runat="server" DataTextField="Title" DataValueField="Value" />
<a id="lnkPaymentProfileEdit" runat="server" target="_blank">Edit payment profile</a>
<a id="lnkPaymentProfileCreate" runat="server" target="_blank">Create payment profile</a>
<asp:LinkButton ID="lnkPaymentProfileRefresh" OnClick="lnkPaymentProfileRefresh_OnClick" runat="server" Text="Refresh payment profiles" />
</div>
<asp:Label ID="lblOneTimePayment" runat="server" Text="One Time Payment" />
<asp:Label ID="lblOneTimePaymentValue" runat="server" Text="One Time Payment Value" />
<asp:Label ID="lblNextBillingAt" runat="server" Text="Next Billing At" />
<asp:Label ID="lblNextBillingAtValue" runat="server" Text="Next Billing At Value" />
<asp:TextBox ID="txtNextBillingAt" OnTextChanged="txtNextBillingAt_OnTextChanged" AutoPostBack="true" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredNextBillingAt" runat="server" ControlToValidate="txtNextBillingAt" ErrorMessage="Enter the next billing date" />
<asp:Label ID="lblRecurringPayment" runat="server" Text="Recurring Payment" />
<asp:Label ID="lblRecurringPaymentValue" runat="server" Text="Recurring Payment Value" />
<asp:Label ID="lblConfirmationEmail" runat="server" Text="Confirmation Email" />
<asp:Label ID="lblConfirmationEmailValue" runat="server" Text="Confirmation Email Value" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotalPriceValue" runat="server" Text="Total Price Value" />
<div id="divCart" runat="server"></div>
<table><tr><td id="cellSpace" runat="server"></td></tr></table>
<asp:Label ID="lblSpace" runat="server" Text="Space" />
<asp:Label ID="lblTerm" runat="server" Text="Term" />
<asp:Label ID="lblCurCh" runat="server" Text="Cur Ch" />
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<asp:Label ID="lblQuantity" runat="server" Text="Quantity" />
<asp:Label ID="NextBilling" runat="server" />
<asp:Label ID="lblSubtotal" runat="server" Text="Subtotal" />
<asp:Repeater ID="repeaterCart" runat="server"><ItemTemplate><div><span><%# Eval("Name") %></span> <span><%# Eval("TermValue") %></span> <span><%# Eval("CurCh") %></span> <span><%# Eval("SubtotalVal") %></span> <span><%# Eval("Quantity") %></span> <span><%# ((DateTime)Eval("NextBilling")).ToShortDateString() %></span> <span><%# Eval("Subtotal") %></span></div></ItemTemplate></asp:Repeater>
</asp:WizardStep>
</WizardSteps>
</asp:Wizard>
