<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.O365PricesEditorControl" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="pnlButtons" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<asp:GridView ID="gvPrices" runat="server" OnRowCommand="gvPrices_RowCommand" />
<asp:Panel ID="pnlEdit" runat="server" />
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<asp:Label ID="lblCurrency" runat="server" Text="Currency" />
<asp:TextBox ID="txtCurrency" runat="server" />
<asp:Label ID="lblListPrice" runat="server" Text="List Price" />
<asp:TextBox ID="txtListPrice" runat="server" />
<asp:Label ID="lblErpPrice" runat="server" Text="Erp Price" />
<asp:TextBox ID="txtErpPrice" runat="server" />
<tr:SimpleButton ID="btnSave" runat="server" OnClick="btnSave_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" OnClick="btnCancel_Click" />
