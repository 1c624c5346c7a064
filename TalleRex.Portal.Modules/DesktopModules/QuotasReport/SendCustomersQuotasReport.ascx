<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.QuotasReport.SendCustomersQuotasReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:UpdatePanel ID="updPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="panelSendNow" runat="server" />
<asp:Label ID="lblMail" runat="server" Text="Mail" />
<asp:TextBox ID="txtMail" runat="server" />
<asp:RequiredFieldValidator ID="RequiredEmailValidator" runat="server" ControlToValidate="txtMail" ErrorMessage="Enter an e-mail address" />
<tr:SimpleButton ID="btnSendNow" runat="server" Text="Send Now" OnClick="btnSendNow_Click" />
<tr:SimpleMessageBox ID="PortalMessages" runat="server" />
