<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.PaymentProfiles_Transactions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PaymentProfileTab" Src="~/DesktopModules/Ecommerce/UserControls/PaymentProfileTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:PaymentProfileTab ID="paymentProfileTab" runat="server" SelectedTab="payment_profiles_transactions" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:BootstrapDropDownList ID="ddlItemsPerPage" runat="server" OnSelectedIndexChanged="ddlItemsPerPage_SelectedIndexChanged" AutoPostBack="true" />
<asp:GridView ID="gvItems" DataSourceID="odsItems" AllowPaging="true" AllowSorting="true" runat="server" />
<asp:ObjectDataSource ID="odsItems" runat="server" TypeName="TalleRex.Portal.EcommerceHelper" SelectMethod="GetTransactionsItems" SelectCountMethod="GetTransactionsItemsCount" EnablePaging="true" SortParameterName="sortColumn" MaximumRowsParameterName="maximumRows" StartRowIndexParameterName="startRowIndex">
  <SelectParameters>
    <asp:Parameter Name="openInvoices" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:ObjectDataSource>
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" runat="server" />
