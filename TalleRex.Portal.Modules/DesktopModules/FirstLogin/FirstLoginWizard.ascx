<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.FirstLogin.FirstLoginWizard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ImageUpload" Src="~/DesktopModules/UserControls/ImageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExternalLogin" Src="~/DesktopModules/ExternalLogin.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Wizard ID="WizardFirstSetup" OnFinishButtonClick="WizardFirstSetup_OnFinishButtonClick" OnActiveStepChanged="WizardFirstSetup_OnActiveStepChanged" runat="server" DisplaySideBar="false">
<HeaderTemplate><ul class="wizard-steps"><asp:Repeater ID="SideBarList" runat="server"><ItemTemplate><li class="<%# GetClassForWizardStep(Container.DataItem) %>"><%# Eval("Title") %></li></ItemTemplate></asp:Repeater></ul></HeaderTemplate>
<StepNavigationTemplate><asp:Button ID="StepPreviousButton" runat="server" CommandName="MovePrevious" Text="Previous" CausesValidation="false" /><asp:Button ID="StepNextButton" runat="server" CommandName="MoveNext" Text="Next" /></StepNavigationTemplate>
<WizardSteps>
<asp:WizardStep ID="firstUserSetupStep" runat="server">
</asp:WizardStep>
<asp:WizardStep ID="proxySettingsStep" runat="server">
<asp:UpdatePanel ID="updProxySettings" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:CollapsiblePanel ID="colProxySettings" runat="server" />
<asp:Panel ID="panProxySettings" runat="server" />
<tr:SimpleCheckBox ID="chkProxyEnable" runat="server" OnCheckedChanged="chkProxyEnable_CheckedChanged" AutoPostBack="true" />
<div id="divProxy" runat="server">
<asp:TextBox ID="txtProxyAddress" runat="server" />
<tr:SimpleCheckBox ID="chkProxyCredentials" runat="server" />
<div id="divProxyCredentials" runat="server">
<asp:TextBox ID="txtProxyUserName" runat="server" />
<asp:TextBox ID="txtProxyPassword" runat="server" />
</div>
</div>
<asp:Button ID="saveProxy" runat="server" Text="Save Proxy" OnClick="saveProxy_Click" />
<asp:Label ID="lblApplyProxy" runat="server" Text="Apply Proxy" />
<asp:Label ID="lblErrorProxy" runat="server" Text="Error Proxy" />
<asp:Label ID="lblDisabledProxy" runat="server" Text="Disabled Proxy" />
</asp:WizardStep>
<asp:WizardStep ID="licensingStep" runat="server">
<asp:Button ID="LicenseNextButton" runat="server" Text="Get License" OnClick="btnGetLicense_Click" />
<tr:CollapsiblePanel ID="secGetLicense" runat="server" />
<asp:Panel ID="panGetLicense" runat="server">
<asp:Label ID="Label1" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:Label ID="Label2" runat="server" />
<asp:TextBox ID="txtCreateCompanyName" runat="server" />
<asp:Label ID="Label3" runat="server" />
<asp:TextBox ID="EmailcontrolForm" runat="server" />
<asp:Label ID="lblEmailValidMsg" runat="server" Text="Such as name@example.com" />
<asp:RegularExpressionValidator ID="valCorrectEmail" runat="server" ControlToValidate="EmailcontrolForm" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" />
<asp:RequiredFieldValidator ID="valRequireEmail" runat="server" ControlToValidate="EmailcontrolForm" ErrorMessage="Enter the e-mail address" />
<asp:Label ID="Label5" runat="server" />
<asp:TextBox ID="txtAddress" runat="server" />
<asp:Label ID="Label6" runat="server" />
<asp:TextBox ID="txtCity" runat="server" />
<asp:Label ID="Label7" runat="server" />
<asp:TextBox ID="txtState" runat="server" />
<asp:Label ID="Label8" runat="server" />
<tr:BootstrapDropDownList ID="countryList" runat="server" />
<asp:Label ID="Label9" runat="server" />
<asp:TextBox ID="txtPhone" runat="server" />
<asp:Label ID="Label10" runat="server" />
<asp:TextBox ID="txtFax" runat="server" />
<asp:Label ID="Label11" runat="server" />
<asp:TextBox ID="txtWebSite" runat="server" />
<asp:Label ID="Label13" runat="server" />
<asp:Localize ID="lblMachineSID" runat="server" Text="Machine SID" />
<asp:Button ID="btnGetFreeLicense" runat="server" Text="Get Free License" OnClick="btnGetFreeLicense_Click" />
<asp:HyperLink ID="hlFreeLicenseLimit" runat="server" Text="Free license limits" />
</asp:Panel>
<tr:CollapsiblePanel ID="secLicenseQuotas" runat="server" />
<asp:Panel ID="panLicenseQuotas" runat="server">
<asp:Localize ID="txtNameInfo" runat="server" />
<asp:Localize ID="txtCountryInfo" runat="server" />
<asp:Localize ID="txtCompanyNameInfo" runat="server" />
<asp:Localize ID="txtCityInfo" runat="server" />
<asp:Localize ID="txtLicenseTypeInfo" runat="server" />
<asp:Localize ID="txtStateInfo" runat="server" />
<asp:Localize ID="txtCreatedDateInfo" runat="server" />
<asp:Localize ID="txtPhoneInfo" runat="server" />
<asp:Localize ID="txtExpirationDateInfo" runat="server" />
<asp:Localize ID="txtFaxInfo" runat="server" />
<asp:Localize ID="txtEmailInfo" runat="server" />
<asp:Localize ID="txtWebSiteInfo" runat="server" />
<asp:Localize ID="txtAddressInfo" runat="server" />
<asp:Repeater ID="dlGroups" runat="server"><ItemTemplate><h4><%# Eval("GroupName") %></h4><asp:Repeater ID="rptQuotas" runat="server" DataSource='<%# GetGroupQuotas((int)Eval("GroupId")) %>'><ItemTemplate><div><%# Eval("QuotaDescription") %> <tr:QuotaViewer ID="quota" runat="server" QuotaValue='<%# Eval("QuotaValue") %>' QuotaUsedValue='<%# Eval("QuotaUsedValue") %>' QuotaAvailable='<%# Eval("QuotaAvailable") %>' /></div></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</asp:Panel>
<tr:CollapsiblePanel ID="secUploadLicense" runat="server" />
<asp:Panel ID="panUploadLicense" runat="server" />
<asp:FileUpload ID="LicenseFileUpload" runat="server" />
<tr:SimpleButton ID="LicenseFileUpload_fake" runat="server" Visible="false" />
<tr:SimpleButton ID="btnUploadLicense" runat="server" Text="Upload License" OnClick="btnUploadLicense_Click" />
<tr:CollapsiblePanel ID="secClearLicense" runat="server" />
<asp:Panel ID="panClearLicense" runat="server" />
<tr:SimpleButton ID="btnClearLicense" runat="server" Text="Clear License" OnClick="btnClearLicense_Click" />
</asp:WizardStep>
<asp:WizardStep ID="enableEncryptionStep" runat="server">
<tr:CollapsiblePanel ID="SecuritySettings" runat="server" />
<asp:Panel ID="PanelSecuritySettings" runat="server" />
<div id="SecurityConvertedEncryption" runat="server">
<asp:Label ID="lblConvertedEncryption" runat="server" Text="Converted Encryption" />
</div>
<div id="SecurityCreateEncryption" runat="server">
<asp:Label ID="lblEncryptionIntroduction" runat="server" Text="Encryption Introduction" />
<asp:Localize ID="lblRestorePassword" runat="server" Text="Restore Password" />
<tr:PasswordControl ID="txtRestorePassword" runat="server" />
<tr:SimpleButton ID="btnCreateMasterKey" runat="server" Text="Create Master Key" OnClick="btnCreateMasterKey_OnClick" />
</div>
</asp:WizardStep>
<asp:WizardStep ID="accountDetailsStep" runat="server">
<asp:Button ID="accountDetailsNextBtn" runat="server" Text="Next" OnClick="WizardGoToUpdateStep" />
<asp:Panel ID="pnlEdit" runat="server" />
<asp:Panel ID="pnlAccount" runat="server" />
<div id="rowUsernameReadonly" runat="server"></div>
<asp:Label ID="lblUserNameText" runat="server" Text="User Name Text" />
<asp:Label ID="lblUsername" runat="server" Text="Username" />
<uc:ImageUpload ID="imageUpload" runat="server" />
<asp:Label ID="lblFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:RequiredFieldValidator ID="firstNameValidator" runat="server" ControlToValidate="txtFirstName" ErrorMessage="Enter the first name" />
<asp:Label ID="lblLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:RequiredFieldValidator ID="lastNameValidator" runat="server" ControlToValidate="txtLastName" ErrorMessage="Enter the last name" />
<asp:Label ID="lblCompanyName" runat="server" Text="Company Name" />
<asp:TextBox ID="txtCompanyName" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<tr:EmailControl ID="txtEmail" runat="server" />
<asp:Label ID="lblSecondaryEmail" runat="server" Text="Secondary Email" />
<tr:EmailControl ID="txtSecondaryEmail" runat="server" />
<asp:Label ID="lblMailFormat" runat="server" Text="Mail Format" />
<tr:BootstrapDropDownList ID="ddlMailFormat" runat="server" />
<uc:ExternalLogin ID="externalLogin" runat="server" />
<tr:CollapsiblePanel ID="headContact" runat="server" />
<asp:Panel ID="pnlContact" runat="server" />
<tr:ContactDetails ID="contact" runat="server" />
<tr:CollapsiblePanel ID="secDisplay" runat="server" />
<asp:Panel ID="DisplayPanel" runat="server" />
<div id="tblDisplay" runat="server"></div>
<div id="trLanguage" runat="server">
<asp:Label ID="lblLanguage" runat="server" Text="Language" />
<tr:BootstrapDropDownList ID="ddlLanguage" runat="server" />
</div>
<asp:Label ID="lblItemsPerPage" runat="server" Text="Items Per Page" />
<tr:BootstrapDropDownList ID="DdlItemsPerPage" runat="server" />
<asp:RequiredFieldValidator ID="valRequireGridItems" runat="server" ControlToValidate="DdlItemsPerPage" ErrorMessage="Select the number of items per page" />
<asp:RegularExpressionValidator ID="valCorrectGridItems" runat="server" ControlToValidate="DdlItemsPerPage" ValidationExpression="\d+" ErrorMessage="Select a valid number of items per page" />
<tr:SimpleButton ID="updateStep_nextBtn" runat="server" Text="Next" OnClick="btnUpdate_Click" />
</asp:WizardStep>
<asp:WizardStep ID="updateStep" runat="server">
<div id="isLatest" runat="server" visible="false">
<asp:Localize ID="locIsLatest" runat="server" Text="The latest version is installed." />
</div>
<div id="canUpdate" runat="server" visible="false">
<tr:SimpleButton ID="btnUpgradeLicense" runat="server" Text="Upgrade License" OnClick="UpgradeLicense_Click" />
<tr:SimpleButton ID="btnUpdateVirsion" runat="server" Text="Update Version" OnClick="btnUpdateVirsion_Click" />
</div>
<tr:SimpleButton ID="btnNext" runat="server" Text="Next" OnClick="WizardSetFinishStep" />
</asp:WizardStep>
<asp:WizardStep ID="PasswordsStep" runat="server">
<asp:Localize ID="locPasswordSalt" runat="server" Text="Password Salt" />
<asp:Label ID="Labelpwds" runat="server" />
<tr:SimpleButton ID="btnSaltPasswords" runat="server" Text="Salt Passwords" OnClick="btnSaltPasswords_OnClick" />
<tr:SimpleButton ID="btnPwdsNext" runat="server" Text="Next" OnClick="WizardSetFinishStep" />
</asp:WizardStep>
<asp:WizardStep ID="FinishStep" runat="server">
</asp:WizardStep>
</WizardSteps></asp:Wizard>
