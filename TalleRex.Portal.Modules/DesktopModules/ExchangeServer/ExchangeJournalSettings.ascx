<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeJournalSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Journal Settings" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblAddSmtp" runat="server" Text="Add Smtp" />
<asp:Localize ID="locSmtp" runat="server" Text="Smtp" />
<asp:TextBox ID="smartHost" runat="server" />
<tr:SimpleButton ID="btnAddSmtp" runat="server" Text="Add SMTP Address" OnClick="btnAddSmtp_Click" ValidationGroup="SmartHost" />
<asp:RequiredFieldValidator ID="valRequireSmartHost" runat="server" ControlToValidate="smartHost" ValidationGroup="SmartHost" ErrorMessage="Enter the smart host" />
<asp:Localize ID="locMaxMessageSize" runat="server" Text="Max Message Size" />
<asp:TextBox ID="txtMaxMessageSize" runat="server" />
<tr:SimpleCheckBox ID="chkMaxMessageSizeUnlimited" runat="server" />
<tr:CollapsiblePanel ID="secExistingAddresses" runat="server" />
<asp:Panel ID="ExistingAddresses" runat="server" />
<asp:GridView ID="gvEmails" runat="server" DataKeyNames="Item" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="Item" HeaderText="Smart Host" />
  </Columns>
</asp:GridView>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<tr:SimpleButton ID="btnDeleteAddresses" runat="server" Text="Delete Addresses" OnClick="btnDeleteAddresses_Click" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="btnSave_Click" OnSaveExitClick="btnExit_Click" runat="server" />
