<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.PaymentProfiles_Transactions_EcDetails" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EcTransaction" Src="~/DesktopModules/Ecommerce/UserControls/EcTransaction.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<uc:EcTransaction ID="transaction" runat="server" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
