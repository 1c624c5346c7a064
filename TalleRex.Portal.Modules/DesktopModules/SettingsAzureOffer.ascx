<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsAzureOffer" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:GridView ID="gvAzureOffers" runat="server" OnRowCommand="gvAzureOffers_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="DisplayName" HeaderText="Display Name" />
    <asp:BoundField DataField="OfferId" HeaderText="Offer Id" />
    <asp:BoundField DataField="OfferUrl" HeaderText="Offer Url" />
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="cmdEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("OfferId") %>' CausesValidation="false" Text="Edit" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:CollapsiblePanel ID="secOffer" runat="server" />
<asp:Panel ID="OfferPanel" runat="server">
<asp:HiddenField ID="hdOfferIdBefore" runat="server" />
<asp:Label ID="lblOfferId" runat="server" Text="Offer Id" />
<asp:TextBox ID="txtOfferId" runat="server" />
<asp:RequiredFieldValidator ID="valRequireOfferId" runat="server" ControlToValidate="txtOfferId" ErrorMessage="Enter the offer ID" />
<asp:Label ID="lblDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<asp:Label ID="lblOfferUrl" runat="server" Text="Offer Url" />
<asp:TextBox ID="txtOfferUrl" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredOfferUrl" runat="server" ControlToValidate="txtOfferUrl" ErrorMessage="Enter the offer URL" />
<tr:SimpleButton ID="btnUpdateOffer" runat="server" Text="Update Offer" OnClick="btnUpdateOffer_Click" />
</asp:Panel>
