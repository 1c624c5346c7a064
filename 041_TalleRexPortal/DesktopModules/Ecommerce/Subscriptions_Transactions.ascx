<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Transactions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionsBriefInfo" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionsBriefInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionTab" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:SubscriptionsBriefInfo ID="briefInfo" runat="server" />
<uc:SubscriptionTab ID="subscripitonTab" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:SimpleButton ID="btnOfflinePayment" runat="server" OnClick="btnOfflinePayment_Click" />
<tr:SimpleButton ID="btnAdjustBalance" runat="server" OnClick="btnAdjustBalance_Click" />
<tr:SimpleButton ID="btnRefund" runat="server" OnClick="btnRefund_Click" />
<tr:BootstrapDropDownList ID="ddlTransactionsFilter" runat="server" OnSelectedIndexChanged="ddlTransactionsFilter_SelectedIndexChanged" AutoPostBack="true" />
<tr:BootstrapDropDownList ID="ddlItemsPerPage" runat="server" OnSelectedIndexChanged="ddlItemsPerPage_SelectedIndexChanged" AutoPostBack="true" />
<asp:GridView ID="gvItems" OnRowDataBound="gvItems_OnRowDataBound" OnDataBound="gvItems_OnDataBound" runat="server" />
<asp:ObjectDataSource ID="odsItems" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" runat="server" />
