<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Licensing" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:CollapsiblePanel ID="secGetLicense" runat="server" />
<asp:Panel ID="panGetLicense" runat="server" Visible="false">
<asp:Localize ID="locMachineSID" runat="server" Text="Machine SID" />
<tr:SimpleButton ID="btnGetLicense" runat="server" Text="Get License" OnClick="btnGetLicense_Click" />
</asp:Panel>
<tr:CollapsiblePanel ID="secBuyLicense" runat="server" />
<asp:Panel ID="panBuyLicense" runat="server" />
<tr:SimpleButton ID="btnUpdateLicense" runat="server" Text="Update License" OnClick="btnUpdateLicense_Click" />
<tr:SimpleCheckBox ID="chkAutoRenewLicense" OnCheckedChanged="chkAutoRenewLicense_OnCheckedChanged" AutoPostBack="true" runat="server" />
<asp:Localize ID="locBuyMachineSID" runat="server" Text="Buy Machine SID" />
<tr:SimpleButton ID="btnBuyLicense" runat="server" Text="Buy License" OnClick="btnBuyLicense_Click" />
<asp:Localize ID="lblBuyLicense" runat="server" Text="Buy License" />
<tr:SimpleButton ID="btnUpgradeLicense" runat="server" Text="Upgrade License" OnClick="btnUpgradeLicense_Click" />
<asp:LinkButton ID="lnkUpgradeLicense" runat="server" OnClick="lnkUpgradeLicense_Click"><asp:Localize ID="lblUpgradeLicense" runat="server" Text="Upgrade License" /></asp:LinkButton>
<tr:CollapsiblePanel ID="secUploadLicense" runat="server" />
<asp:Panel ID="panUploadLicense" runat="server" />
<asp:FileUpload ID="LicenseFileUpload" runat="server" />
<tr:SimpleButton ID="LicenseFileUpload_fake" runat="server" Visible="false" />
<tr:SimpleButton ID="btnUploadLicense" runat="server" Text="Upload License" OnClick="btnUploadLicense_Click" />
<tr:CollapsiblePanel ID="secLicenseQuotas" runat="server" />
<asp:Panel ID="panLicenseQuotas" runat="server" />
<asp:Localize ID="txtName" runat="server" />
<asp:Localize ID="txtCountry" runat="server" />
<asp:Localize ID="txtCompanyName" runat="server" />
<asp:Localize ID="txtCity" runat="server" />
<asp:Localize ID="txtLicenseType" runat="server" />
<asp:Localize ID="txtState" runat="server" />
<asp:Localize ID="txtCreatedDate" runat="server" />
<asp:Localize ID="txtPhone" runat="server" />
<asp:Localize ID="txtExpirationDate" runat="server" />
<asp:Localize ID="txtFax" runat="server" />
<asp:Localize ID="txtEmail" runat="server" />
<asp:Localize ID="txtWebSite" runat="server" />
<asp:Localize ID="txtAddress" runat="server" />
<asp:Repeater ID="dlGroups" runat="server"><ItemTemplate><h4><%# Eval("GroupName") %></h4><asp:Repeater ID="rptQuotas" runat="server" DataSource='<%# GetGroupQuotas((int)Eval("GroupId")) %>'><ItemTemplate><div><%# Eval("QuotaDescription") %> <tr:QuotaViewer ID="quota" runat="server" QuotaValue='<%# Eval("QuotaValue") %>' QuotaUsedValue='<%# Eval("QuotaUsedValue") %>' QuotaAvailable='<%# Eval("QuotaAvailable") %>' /></div></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
<tr:CollapsiblePanel ID="secClearLicense" runat="server" />
<asp:Panel ID="panClearLicense" runat="server" />
<tr:SimpleButton ID="btnClearLicense" runat="server" Text="Clear License" OnClick="btnClearLicense_Click" />
