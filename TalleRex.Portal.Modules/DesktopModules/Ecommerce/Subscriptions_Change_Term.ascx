<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Change_Term" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" IncludeUpdatePanelScript="true" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:UpdatePanel ID="updPanelChangeTerms" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblCurrentTerm" runat="server" Text="Current Term" />
<asp:Label ID="lblTermValue" runat="server" Text="Term Value" />
<asp:Label ID="lblNewTerm" runat="server" Text="New Term" />
<asp:DropDownList ID="ddlTerm" OnSelectedIndexChanged="ddlTerm_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Key" DataValueField="Value" />
<div id="rowPaymentProfile" runat="server"></div>
<asp:Label ID="lblPaymentProfile" runat="server" Text="Payment Profile" />
<asp:DropDownList ID="ddlPaymentProfile" runat="server" DataTextField="Key" DataValueField="Value" />
<a id="lnkPaymentProfileEdit" runat="server" target="_blank">Edit payment profile</a>
<a id="lnkPaymentProfileCreate" runat="server" target="_blank">Create payment profile</a>
<asp:LinkButton ID="lnkPaymentProfileRefresh" OnClick="lnkPaymentProfileRefresh_OnClick" runat="server" Text="Refresh payment profiles" />
<asp:Label ID="lblOneTimePayment" runat="server" Text="One Time Payment" />
<asp:Label ID="lblOneTimePaymentValue" runat="server" Text="One Time Payment Value" />
<asp:Label ID="lblRecurringPayment" runat="server" Text="Recurring Payment" />
<asp:Label ID="lblRecurringPaymentValue" runat="server" Text="Recurring Payment Value" />
<asp:Label ID="lblNextBillingAt" runat="server" Text="Next Billing At" />
<asp:Label ID="lblNextBillingAtValue" runat="server" Text="Next Billing At Value" />
<tr:SimpleButton ID="btnPurchase" runat="server" Text="Purchase" OnClick="btnPurchase_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
