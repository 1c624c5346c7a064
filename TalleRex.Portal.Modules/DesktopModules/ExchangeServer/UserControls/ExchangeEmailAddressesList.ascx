<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.ExchangeEmailAddressesList" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cp" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblAddEmail" runat="server" Text="Add Email" />
<asp:Localize ID="locAccount" runat="server" Text="Account" />
<tr:EmailAddress ID="email" runat="server" />
<asp:CustomValidator ID="valEmailAddress" runat="server" OnServerValidate="valEmailAddress_ServerValidate" ErrorMessage="The e-mail address is already in use" />
<tr:SimpleButton ID="btnAddEmail" runat="server" Text="Add Email" OnClick="btnAddEmail_Click" />
<cp:CollapsiblePanel ID="secExistingAddresses" runat="server" />
<asp:Panel ID="ExistingAddresses" runat="server" />
<tr:SimpleButton ID="btnSetAsPrimary" runat="server" Text="Set as Primary" OnClick="btnSetAsPrimary_Click" />
<tr:SimpleButton ID="btnDeleteAddresses" runat="server" Text="Delete Addresses" OnClick="btnDeleteAddresses_Click" />
<asp:GridView ID="gvEmails" runat="server" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="E-mail Address"><ItemTemplate><asp:Literal ID="litEmailAddress" runat="server" Text='<%# Eval("Email") %>' /><asp:HiddenField ID="hdnIsPrimary" runat="server" Value='<%# Eval("Primary") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
