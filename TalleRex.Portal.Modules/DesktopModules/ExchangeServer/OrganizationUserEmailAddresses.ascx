<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserEmailAddresses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="User Email Addresses" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:UserTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblAddEmail" runat="server" Text="Add Email" />
<asp:Localize ID="locAccount" runat="server" Text="Account" />
<tr:EmailAddress ID="email" runat="server" />
<tr:SimpleButton ID="btnAddEmail" runat="server" Text="Add Email" OnClick="btnAddEmail_Click" />
<tr:CollapsiblePanel ID="secExistingAddresses" runat="server" />
<asp:Panel ID="ExistingAddresses" runat="server" />
<asp:GridView ID="gvEmails" runat="server" DataKeyNames="EmailAddress" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="EmailAddress" HeaderText="E-mail Address" />
    <asp:BoundField DataField="IsPrimary" HeaderText="Primary" />
  </Columns>
</asp:GridView>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<tr:SimpleButton ID="btnSetAsPrimary" runat="server" Text="Set as Primary" OnClick="btnSetAsPrimary_Click" />
<tr:SimpleButton ID="btnDeleteAddresses" runat="server" Text="Delete Addresses" OnClick="btnDeleteAddresses_Click" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" runat="server" />
