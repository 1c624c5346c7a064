<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.SettingsEcommercePolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls.Locations" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<tr:CollapsiblePanel ID="secSubscriptionsSettings" runat="server" />
<asp:Panel ID="panelSubscriptionsSettings" runat="server" />
<asp:Label ID="lblCancellationNote" runat="server" Text="Cancellation Note" />
<asp:TextBox ID="txtCancellationNote" runat="server" />
<asp:Label ID="lblInvoiceMessage" runat="server" Text="Invoice Message" />
<asp:TextBox ID="txtInvoiceMessage" runat="server" />
<asp:Label ID="lblDefaultHostingPlan" runat="server" Text="Default Hosting Plan" />
<tr:BootstrapDropDownList ID="ddlDefaultHostingPlan" runat="server" DataTextField="Text" DataValueField="Value" />
<tr:CollapsiblePanel ID="secPanelSettings" runat="server" />
<asp:Panel ID="PanelSettingsPanel" runat="server" />
<tr:SimpleCheckBox ID="chkEnabled" runat="server" OnCheckedChanged="chkEnabled_CheckedChanged" AutoPostBack="true" />
<div id="divEnvironment" runat="server">
<tr:BootstrapDropDownList ID="ddlEnvironment" runat="server"><asp:ListItem Value="SANDBOX" Text="Sandbox" /><asp:ListItem Value="PRODUCTION" Text="Production" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequiredEnvirenment" runat="server" ControlToValidate="ddlEnvironment" ErrorMessage="Select the environment" />
</div>
<div id="tblSettings" runat="server">
<asp:Label ID="lblEnvironment" runat="server" Text="Environment" />
<asp:Localize ID="locApiLoginId" runat="server" Text="Api Login Id" />
<asp:TextBox ID="txtApiLoginId" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredApiLoginId" runat="server" ControlToValidate="txtApiLoginId" ErrorMessage="Enter the API login ID" />
<asp:Localize ID="locApiTransactionKey" runat="server" Text="Api Transaction Key" />
<tr:PasswordControl ID="txtApiTransactionKey" runat="server" />
<asp:RequiredFieldValidator ID="reqApiUserName" runat="server" ControlToValidate="txtApiTransactionKey$txtPassword" ErrorMessage="Enter the API transaction key" />
<asp:Panel ID="pnlTestSettings" runat="server" />
<tr:SimpleButton ID="btnTestSettings" OnClick="btnTestSettings_OnClick" runat="server" Text="Test Settings" />
<asp:Label ID="lblSandboxEnvironment" runat="server" Text="Sandbox Environment" />
<asp:Localize ID="locApiLoginIdTest" runat="server" Text="Api Login Id Test" />
<asp:TextBox ID="txtApiLoginIdTest" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtApiLoginIdTest" ErrorMessage="Enter the test API login ID" />
<asp:Localize ID="locApiTransactionKeyTest" runat="server" Text="Api Transaction Key Test" />
<tr:PasswordControl ID="txtApiTransactionKeyTest" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtApiTransactionKeyTest$txtPassword" ErrorMessage="Enter the test API transaction key" />
<asp:Panel ID="pnlTestSettingsTest" runat="server" />
<tr:SimpleButton ID="btnTestSettingsTest" OnClick="btnTestSettingsTest_OnClick" runat="server" Text="Test Sandbox Settings" />
</div>
<asp:Localize ID="locNumberOfOverduePaymentDays" runat="server" Text="Number Of Overdue Payment Days" />
<asp:TextBox ID="txtNumberOfOverduePaymentDays" runat="server" />
<asp:RequiredFieldValidator ID="reqNumberOfOverduePaymentDays" runat="server" ControlToValidate="txtNumberOfOverduePaymentDays" ErrorMessage="Enter the number of overdue payment days" />
<asp:RegularExpressionValidator ID="regexNumberOfOverduePaymentDays" runat="server" ControlToValidate="txtNumberOfOverduePaymentDays" ValidationExpression="\d+" ErrorMessage="Enter a valid number of overdue payment days" />
<asp:Localize ID="locNumberOfDaysExceedingCreditLimit" runat="server" Text="Number Of Days Exceeding Credit Limit" />
<asp:TextBox ID="txtNumberOfDaysExceedingCreditLimit" runat="server" />
<asp:RequiredFieldValidator ID="ReqNumberOfDaysOverdueCreditLimit" runat="server" ControlToValidate="txtNumberOfDaysExceedingCreditLimit" ErrorMessage="Enter the number of days exceeding credit limit" />
<asp:RegularExpressionValidator ID="regexNumberOfDaysOverdueCreditLimit" runat="server" ControlToValidate="txtNumberOfDaysExceedingCreditLimit" ValidationExpression="\d+" ErrorMessage="Enter a valid number of days exceeding credit limit" />
<asp:Localize ID="locCreditCardEnabled" runat="server" Text="Credit Card Enabled" />
<tr:SimpleCheckBox ID="chkCreditCardEnabled" runat="server" />
<asp:Localize ID="locBancAccountEnable" runat="server" Text="Banc Account Enable" />
<tr:SimpleCheckBox ID="chkBancAccountEnable" runat="server" />
<tr:CollapsiblePanel ID="secPanelTaxJar" runat="server" />
<asp:Panel ID="PanelTaxJarPanel" runat="server" />
<tr:SimpleCheckBox ID="chkTaxJarEnabled" runat="server" />
<div id="tblTaxJarSettings" runat="server">
<asp:Localize ID="locTaxJarApiToken" runat="server" Text="Tax Jar Api Token" />
<tr:PasswordControl ID="txtTaxJarApiToken" runat="server" />
<asp:RequiredFieldValidator ID="varRequiredTaxJarApiToken" runat="server" ControlToValidate="txtTaxJarApiToken$txtPassword" ErrorMessage="Enter the TaxJar API token" />
<tr:LocationAddress ID="locationAddress" runat="server" />
<asp:Panel ID="pnlTestTaxJarSettings" runat="server" />
<tr:SimpleButton ID="btnTestTaxJarSettings" OnClick="btnTestTaxJarSettings_OnClick" runat="server" Text="Test TaxJar Settings" />
</div>
<div id="divNexusAddresses" runat="server">
<asp:UpdatePanel ID="updPanelNexus" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:GridView ID="gvItems" runat="server" OnRowCommand="gvItems_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="Street" HeaderText="Street" />
    <asp:BoundField DataField="City" HeaderText="City" />
    <asp:BoundField DataField="State" HeaderText="State" />
    <asp:BoundField DataField="Country" HeaderText="Country" />
    <asp:BoundField DataField="Zip" HeaderText="Zip" />
    <asp:TemplateField><ItemTemplate>
      <asp:LinkButton ID="cmdEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("Id") %>' CausesValidation="false" Text="Edit" />
      <asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' CausesValidation="false" Text="Delete" />
    </ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:CollapsiblePanel ID="secNexusAddress" runat="server" />
<asp:Panel ID="pnlNexusAddress" runat="server" />
<tr:LocationAddress ID="nexusAddress" runat="server" />
<tr:SimpleButton ID="btnAddNexusAddress" runat="server" Text="Add Nexus Address" OnClick="btnAddNexusAddress_Click" />
<tr:SimpleButton ID="btnUpdateNexusAddress" runat="server" Text="Update Nexus Address" OnClick="btnUpdateNexusAddress_Click" />
</div>
