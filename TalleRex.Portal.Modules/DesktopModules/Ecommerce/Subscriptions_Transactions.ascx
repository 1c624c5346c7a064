<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Transactions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionsBriefInfo" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionsBriefInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionTab" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:SubscriptionsBriefInfo ID="briefInfo" runat="server" />
<uc:SubscriptionTab ID="subscripitonTab" runat="server" SelectedTab="subscriptions_transactions" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:SimpleButton ID="btnOfflinePayment" runat="server" Text="Offline Payment" OnClick="btnOfflinePayment_Click" />
<tr:SimpleButton ID="btnAdjustBalance" runat="server" Text="Adjust Balance" OnClick="btnAdjustBalance_Click" />
<tr:SimpleButton ID="btnRefund" runat="server" Text="Refund" OnClick="btnRefund_Click" />
<tr:BootstrapDropDownList ID="ddlTransactionsFilter" runat="server" OnSelectedIndexChanged="ddlTransactionsFilter_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Value="0">All</asp:ListItem><asp:ListItem Value="1">Open invoices</asp:ListItem></tr:BootstrapDropDownList>
<tr:BootstrapDropDownList ID="ddlItemsPerPage" runat="server" OnSelectedIndexChanged="ddlItemsPerPage_SelectedIndexChanged" AutoPostBack="true" />
<asp:GridView ID="gvItems" DataSourceID="odsItems" AllowPaging="true" AllowSorting="true" OnRowDataBound="gvItems_OnRowDataBound" OnDataBound="gvItems_OnDataBound" runat="server" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="CreatedAt" HeaderText="Date" SortExpression="CreatedAt" />
    <asp:BoundField DataField="TransactionTypeName" HeaderText="Type" SortExpression="TransactionTypeName" />
    <asp:BoundField DataField="ProductName" HeaderText="Product" SortExpression="ProductName" />
    <asp:BoundField DataField="PaymentProfileName" HeaderText="Payment Profile" />
    <asp:BoundField DataField="Amount" HeaderText="Amount" SortExpression="Amount" />
    <asp:BoundField DataField="Balance" HeaderText="Balance" />
    <asp:TemplateField HeaderText="Comment"><ItemTemplate><%# HttpUtility.HtmlEncode(FormattedComment(Eval("Comment") as string ?? "")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Attachments"><ItemTemplate><asp:Repeater ID="repAttachments" runat="server"><ItemTemplate><%# Container.DataItem %> </ItemTemplate></asp:Repeater></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:ObjectDataSource ID="odsItems" runat="server" TypeName="TalleRex.Portal.EcommerceHelper" SelectMethod="GetTransactionsItems" SelectCountMethod="GetTransactionsItemsCount" EnablePaging="true" SortParameterName="sortColumn" MaximumRowsParameterName="maximumRows" StartRowIndexParameterName="startRowIndex">
  <SelectParameters>
    <asp:ControlParameter Name="openInvoices" ControlID="ddlTransactionsFilter" PropertyName="SelectedValue" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:ObjectDataSource>
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" runat="server" />
