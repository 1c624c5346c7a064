<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.Office365.O365Licenses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:UpdatePanel ID="O365LicensesUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="SyncAzureAD" runat="server" />
<asp:Label ID="lblO365User" runat="server" Text="O365User" />
<tr:SimpleCheckBox ID="chkO365User" runat="server" OnCheckedChanged="chkO365User_CheckedChanged" AutoPostBack="true" />
<asp:Literal ID="litRecreateO365User" runat="server" Text="Recreate O365User" />
<asp:LinkButton ID="lnkRecreateO365User" runat="server" OnClick="lnkRecreateO365User_Click" Text="Recreate Office 365 user" />
<asp:Panel ID="panelO365EnabledUser" runat="server">
<asp:Label ID="lblAzureObjectIdTitle" runat="server" Text="Azure Object ID" />
<asp:Label ID="lblAzureObjectId" runat="server" Text="Azure Object Id" />
<asp:TextBox ID="txtAzureObjectId" runat="server" />
<tr:SimpleButton ID="btnAttachAzureObjectId" OnClick="btnAttachAzureObjectId_OnClick" runat="server" Text="Attach Azure Object ID" />
<a id="anchorAzurePortal" runat="server">Azure Portal</a>
<asp:Label ID="lblLicenses" runat="server" Text="Licenses" />
<tr:BootstrapDropDownList ID="ddlLiceneses" OnSelectedIndexChanged="ddlLiceneses_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<tr:SimpleButton ID="btnAddLicense" OnClick="btnAddLicense_OnClick" runat="server" Text="Add License" />
<div id="divAddons" runat="server">
<asp:Label ID="lblAddons" runat="server" Text="Addons" />
<asp:DataList ID="dlAddons" runat="server"><ItemTemplate><asp:CheckBox ID="chkAddon" runat="server" Text='<%# Eval("DisplayName") %>' /><asp:HiddenField ID="hdnOfferId" runat="server" Value='<%# Eval("OfferId") %>' /></ItemTemplate></asp:DataList>
</div>
<tr:SimpleButton ID="btnAddLicenseWithAddons" runat="server" Text="Add License with Add-ons" />
</asp:Panel>
<tr:CollapsiblePanel ID="colLicensesPanel" runat="server" />
<asp:Panel ID="LicensesPanel" runat="server">
<asp:Repeater ID="repLicenses" OnItemCommand="repLicenses_OnItemCommand" OnItemDataBound="repLicenses_OnItemDataBound" runat="server"><ItemTemplate><asp:HiddenField ID="hidOfferId" runat="server" Value='<%# Eval("OfferId") %>' /><asp:HiddenField ID="hdnSkuId" runat="server" Value='<%# Eval("SkuId") %>' /><asp:HiddenField ID="hdnIsAddon" runat="server" Value='<%# Eval("IsAddon") %>' /><asp:Literal ID="litName" runat="server" Text='<%# Eval("Name") %>' /><asp:LinkButton ID="lnkChange" runat="server" CommandName="Change" CommandArgument='<%# Eval("Id") + ":" + Eval("OfferId") %>' Text="Change" /><asp:LinkButton ID="lnkDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("Id") %>' Text="Delete" /><asp:DataList ID="dlServicePlans" OnItemDataBound="dlServicePlans_OnItemDataBound" runat="server"><ItemTemplate><asp:HiddenField ID="hdnServicePlanId" runat="server" /><asp:HiddenField ID="hdnServicePlanName" runat="server" /><asp:CheckBox ID="chkServicePlan" runat="server" Text='<%# Eval("ServicePlanName") %>' /><asp:Label ID="lblExchangeOnpremiseText" runat="server" Text="Exchange on-premises" Visible="false" /><div id="OneDrivaUsagePanel" runat="server" visible="false"><tr:Gauge ID="OneDriveGauge" runat="server" /><asp:Label ID="OneDriveUsageText" runat="server" /></div></ItemTemplate></asp:DataList></ItemTemplate></asp:Repeater>
</asp:Panel>
<asp:Panel ID="SelectLicensePanelControl" runat="server" />
<asp:Localize ID="headerMessage" runat="server" />
<asp:Label ID="lblNewLicense" runat="server" Text="New License" />
<tr:BootstrapDropDownList ID="ddNewLicense" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ddNewLicense" ErrorMessage="Select the new license" />
<tr:SimpleButton ID="btnChange" runat="server" Text="Change" OnClick="btnChange_Click" />
<tr:SimpleButton ID="btnCancelNewLicenseControl" runat="server" Text="Cancel" />
<tr:SimpleButton ID="btnEnterFakeMessage" runat="server" Visible="false" />
<ajax:ModalPopupExtender ID="NewLicenseModalWindow" runat="server" />
