<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountsListWithPermissions" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="AccountsUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ExchangeOnlineAccountSelector ID="AccountListSelectorField" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<asp:GridView ID="gvAccounts" runat="server" OnRowDataBound="gvAccounts_RowDataBound" />
<tr:SimpleButton ID="btnDelete" runat="server" OnClick="btnDelete_Click" />
