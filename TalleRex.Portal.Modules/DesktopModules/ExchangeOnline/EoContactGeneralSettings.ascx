<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoContactGeneralSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoContactsTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/EoContactsTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Contact General Settings" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:EoContactsTabs ID="tabs" runat="server" SelectedTab="eo_contact_general_settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<asp:Localize ID="locEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:RequiredFieldValidator ID="valRequireAccount" runat="server" ControlToValidate="txtEmail" ErrorMessage="Enter the e-mail address" />
<asp:RegularExpressionValidator ID="valCorrectEmail" runat="server" ControlToValidate="txtEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" />
<asp:Localize ID="locMAPIRichTextFormat" runat="server" Text="MAPIRich Text Format" />
<tr:BootstrapDropDownList ID="ddlMAPIRichTextFormat" runat="server" />
<tr:SimpleCheckBox ID="chkHideAddressBook" runat="server" />
<asp:Localize ID="locFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:Localize ID="locInitials" runat="server" Text="Initials" />
<asp:TextBox ID="txtInitials" runat="server" />
<asp:Localize ID="locLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:Localize ID="locNotes" runat="server" Text="Notes" />
<asp:TextBox ID="txtNotes" runat="server" />
<tr:CollapsiblePanel ID="secCompanyInfo" runat="server" />
<asp:Panel ID="CompanyInfo" runat="server" />
<asp:Localize ID="locJobTitle" runat="server" Text="Job Title" />
<asp:TextBox ID="txtJobTitle" runat="server" />
<asp:Localize ID="locCompany" runat="server" Text="Company" />
<asp:TextBox ID="txtCompany" runat="server" />
<asp:Localize ID="locDepartment" runat="server" Text="Department" />
<asp:TextBox ID="txtDepartment" runat="server" />
<asp:Localize ID="locOffice" runat="server" Text="Office" />
<asp:TextBox ID="txtOffice" runat="server" />
<asp:Localize ID="locManager" runat="server" Text="Manager" />
<uc:ExchangeOnlineAccountSelector ID="eoManager" runat="server" />
<tr:CollapsiblePanel ID="secContactInfo" runat="server" />
<asp:Panel ID="ContactInfo" runat="server" />
<asp:Localize ID="locBusinessPhone" runat="server" Text="Business Phone" />
<asp:TextBox ID="txtBusinessPhone" runat="server" />
<asp:Localize ID="locFax" runat="server" Text="Fax" />
<asp:TextBox ID="txtFax" runat="server" />
<asp:Localize ID="locHomePhone" runat="server" Text="Home Phone" />
<asp:TextBox ID="txtHomePhone" runat="server" />
<asp:Localize ID="locMobilePhone" runat="server" Text="Mobile Phone" />
<asp:TextBox ID="txtMobilePhone" runat="server" />
<asp:Localize ID="locPager" runat="server" Text="Pager" />
<asp:TextBox ID="txtPager" runat="server" />
<asp:Localize ID="locWebPage" runat="server" Text="Web Page" />
<asp:TextBox ID="txtWebPage" runat="server" />
<tr:CollapsiblePanel ID="secAddressInfo" runat="server" />
<asp:Panel ID="AddressInfo" runat="server" />
<asp:Localize ID="locAddress" runat="server" Text="Address" />
<asp:TextBox ID="txtAddress" runat="server" />
<asp:Localize ID="locCity" runat="server" Text="City" />
<asp:TextBox ID="txtCity" runat="server" />
<asp:Localize ID="locState" runat="server" Text="State" />
<asp:TextBox ID="txtState" runat="server" />
<asp:Localize ID="locZip" runat="server" Text="Zip" />
<asp:TextBox ID="txtZip" runat="server" />
<asp:Localize ID="locCountry" runat="server" Text="Country" />
<tr:CountrySelector ID="country" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
