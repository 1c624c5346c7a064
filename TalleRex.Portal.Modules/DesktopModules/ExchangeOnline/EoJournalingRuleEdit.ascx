<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoJournalingRuleEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Edit Journaling Rule" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblAddSmtp" runat="server" Text="Add Smtp" />
<asp:Localize ID="locSmtp" runat="server" Text="Smtp" />
<asp:TextBox ID="smartHost" runat="server" />
<tr:SimpleButton ID="btnAddSmtp" runat="server" Text="Add SMTP Address" OnClick="btnAddSmartHost_Click" />
<asp:RequiredFieldValidator ID="valRequireSmartHost" runat="server" ControlToValidate="smartHost" ErrorMessage="Enter the smart host" />
<tr:CollapsiblePanel ID="secExistingAddresses" runat="server" />
<asp:Panel ID="ExistingAddresses" runat="server" />
<asp:GridView ID="gvSmartHosts" runat="server" DataKeyNames="Sh" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="Sh" HeaderText="Smart Host" />
  </Columns>
</asp:GridView>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<tr:SimpleButton ID="btnDeleteAddresses" runat="server" Text="Delete Addresses" OnClick="btnDeleteSmartHost_Click" CausesValidation="false" />
