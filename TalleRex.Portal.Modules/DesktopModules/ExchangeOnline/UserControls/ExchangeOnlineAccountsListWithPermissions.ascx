<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountsListWithPermissions" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="AccountsUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ExchangeOnlineAccountSelector ID="AccountListSelectorField" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<asp:GridView ID="gvAccounts" runat="server" DataKeyNames="Id" OnRowDataBound="gvAccounts_RowDataBound" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Display Name"><ItemTemplate><asp:Literal ID="litDisplayName" runat="server" Text='<%# Eval("DisplayName") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="E-mail Address"><ItemTemplate><asp:Literal ID="litPrimaryEmailAddress" runat="server" Text='<%# Eval("PrimaryEmailAddress") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Permissions"><ItemTemplate><tr:BootstrapDropDownList ID="ddlPermissions" runat="server" OnSelectedIndexChanged="ddlPermissions_SelectedIndexChanged"><asp:ListItem Value="Owner" /><asp:ListItem Value="PublishingEditor" /><asp:ListItem Value="Editor" /><asp:ListItem Value="PublishingAuthor" /><asp:ListItem Value="Author" /><asp:ListItem Value="NonEditingAuthor" /><asp:ListItem Value="Reviewer" /><asp:ListItem Value="Contributor" /><asp:ListItem Value="AvailabilityOnly" /><asp:ListItem Value="LimitedDetails" /><asp:ListItem Value="None" /></tr:BootstrapDropDownList><asp:HiddenField ID="PermissionLabel" runat="server" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />

