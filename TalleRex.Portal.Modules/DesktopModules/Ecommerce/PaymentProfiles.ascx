<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.PaymentProfiles" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<%@ Register TagPrefix="uc" TagName="SubscriptionsBriefInfo" Src="~/DesktopModules/Ecommerce/UserControls/SubscriptionsBriefInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="GeneralTab" Src="~/DesktopModules/Ecommerce/UserControls/GeneralTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<uc:SubscriptionsBriefInfo ID="briefInfo" runat="server" />
<uc:GeneralTab ID="tabs" runat="server" SelectedTab="payment_profiles" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<asp:GridView ID="gvItems" runat="server" OnRowCommand="gvItems_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField HeaderText="Payment Profile"><ItemTemplate><a href='<%# ResolveUrl(GetDisplayUrl(Eval("Id").ToString())) %>'><%# Eval("Caption") %></a></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="PaymentType" HeaderText="Payment Type" />
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' Text="Delete" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
