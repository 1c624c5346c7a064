<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_OfflinePayment" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" IncludeUpdatePanelScript="true" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:UpdatePanel ID="updPanelPaymentTypes" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<div id="rowPaymentProfile" runat="server"></div>
<asp:Label ID="lblPaymentType" runat="server" Text="Payment Type" />
<asp:DropDownList ID="ddlPaymentProfile" runat="server" OnSelectedIndexChanged="ddlPaymentProfile_SelectedIndexChanged" AutoPostBack="true" DataTextField="Text" DataValueField="Value" />
<div id="rowCheckNumber" runat="server" visible="false">
<asp:Label ID="lblCheckNumber" runat="server" Text="Check Number" />
<asp:TextBox ID="txtCheckNumber" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredCheckNumber" runat="server" ControlToValidate="txtCheckNumber" ErrorMessage="Enter the check number" />
</div>
<div id="rowOfflineMode" runat="server">
<asp:Label ID="lblOfflineMode" runat="server" Text="Offline Mode" />
<tr:SimpleCheckBox ID="chkOfflineMode" runat="server" />
</div>
<asp:Label ID="lblAmount" runat="server" Text="Amount" />
<asp:TextBox ID="txtAmount" OnTextChanged="txtAmount_OnTextChanged" AutoPostBack="true" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAmount" runat="server" ControlToValidate="txtAmount" ErrorMessage="Enter the amount" />
<asp:RegularExpressionValidator ID="valRegexAmount" runat="server" ControlToValidate="txtAmount" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid amount" />
<div id="rowCommentPayment" runat="server"></div>
<asp:Label ID="lblComment" runat="server" Text="Comment" />
<asp:TextBox ID="txtComment" runat="server" />
<asp:Label ID="lblAttachment" runat="server" Text="Attachment" />
<tr:FileUpload ID="fileAttachment" runat="server" />
<asp:UpdatePanel ID="updPanelInvoices" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:GridView ID="gvInvoiceItems" runat="server" ShowFooter="true" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="Date" HeaderText="Date" />
    <asp:BoundField DataField="Id" HeaderText="Invoice" />
    <asp:BoundField DataField="UnpaidAmount" HeaderText="Unpaid" DataFormatString="{0:N2}" />
    <asp:TemplateField HeaderText="Payment"><ItemTemplate><asp:TextBox ID="txtPayment" runat="server" /></ItemTemplate><FooterTemplate><asp:Label ID="txtPaymentDue" runat="server" /><asp:Label ID="txtAppliedPayment" runat="server" /><asp:Label ID="lblOverPayment" runat="server" Visible="false" /><asp:Label ID="txtOverPayment" runat="server" Visible="false" /></FooterTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
