<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionsBriefInfo" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionsBriefInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="GeneralTab" Src="~/DesktopModules/Ecommerce/UserControls/GeneralTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<uc:SubscriptionsBriefInfo ID="briefInfo" runat="server" />
<uc:GeneralTab ID="tabs" runat="server" SelectedTab="subscriptions" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<tr:BootstrapDropDownList ID="ddlStatus" runat="server" OnSelectedIndexChanged="ddlStatus_SelectedIndexChanged" AutoPostBack="true" />
<asp:GridView ID="gvItems" runat="server" OnRowCommand="gvItems_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField HeaderText="Product"><ItemTemplate><a href='<%# ResolveUrl(GetDisplayUrl(Eval("Id").ToString())) %>'><%# Eval("Product") %></a></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="Term" HeaderText="Term" />
    <asp:BoundField DataField="Price" HeaderText="Price" />
    <asp:BoundField DataField="CanceledAt" HeaderText="Canceled" />
    <asp:TemplateField HeaderText="Next Billing" AccessibleHeaderText="gvItemsNextBillingAt"><ItemTemplate><%# Eval("NextBillingAt") %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' Text="Delete" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
