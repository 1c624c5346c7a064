<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.CreditLimit" %>
<%@ Register TagPrefix="uc" TagName="GeneralTab" Src="~/DesktopModules/Ecommerce/UserControls/GeneralTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<uc:GeneralTab ID="tabs" runat="server" SelectedTab="credit_limit" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<div class="form-group"><asp:CheckBox ID="chkEnableCredit" runat="server" Text="Enable credit" AutoPostBack="true" OnCheckedChanged="chkEnableCredit_OnCheckedChanged" /></div>
<div class="form-group"><asp:Label ID="lblCreditLimitValue" runat="server" Text="Credit limit" AssociatedControlID="txtCreditLimitValue" /> <asp:TextBox ID="txtCreditLimitValue" runat="server" CssClass="form-control" /></div>
<div class="form-group"><asp:Label ID="lblSuspendSubscriptions" runat="server" Text="Suspend subscriptions automatically" AssociatedControlID="chkSuspendSubscriptions" /> <asp:CheckBox ID="chkSuspendSubscriptions" Text="Suspend Subscriptions" runat="server" /></div>
<div class="form-group" id="rowInvoiceTerms" runat="server">Invoice terms: <asp:Label ID="lblInvoiceTermsValue" runat="server" />
<asp:DropDownList ID="ddlInvoiceTerms" runat="server" DataTextField="TermName" DataValueField="TermId" CssClass="form-control" />
<asp:RequiredFieldValidator ID="valRequiredTerm" runat="server" ControlToValidate="ddlInvoiceTerms" Text="*" ErrorMessage="Select the invoice terms" /></div>
<div class="form-group"><asp:CheckBox ID="chkUseTestEnvironment" runat="server" Text="Use the payment gateway's test environment" /></div>
<div class="form-group"><asp:CheckBox ID="chkDomainRegistrarTestMode" runat="server" Text="Domain registrar in test mode" /></div>
<tr:ItemButtonPanel ID="buttonPanel" runat="server" OnSaveClick="btnSave_Click" />
