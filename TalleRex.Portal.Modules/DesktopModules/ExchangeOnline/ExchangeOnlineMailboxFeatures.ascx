<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxFeatures" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineUm" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineUm.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineToggle" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineToggle.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTypeSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTypeSelector.ascx" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Features" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_features" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="FeaturesUpdatePanels" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="FeaturesPanel" runat="server" />
<asp:Label ID="lblHideFromAdressBook" runat="server" Text="Hide From Adress Book" />
<tr:SimpleCheckBox ID="chkHideFromAdressBook" runat="server" />
<asp:Label ID="lblEnabledForwarding" runat="server" Text="Enabled Forwarding" />
<tr:SimpleCheckBox ID="chkEnabledForwarding" runat="server" OnCheckedChanged="chkEnabledForwarding_CheckedChanged" AutoPostBack="true" />
<div id="ForwardSettingsPanel" runat="server">
<asp:Localize ID="locForwardTo" runat="server" Text="Forward To" />
<uc:ExchangeOnlineAccountSelector ID="eoForwarding" runat="server" />
<tr:SimpleCheckBox ID="chkDoNotDeleteOnForward" runat="server" />
</div>
<div id="emailSecurityRow" runat="server">
<asp:Label ID="lblEmailSecurity" runat="server" Text="Email Security" />
<tr:SimpleCheckBox ID="cbEmailSecurity" runat="server" />
</div>
<div id="dailyJournalEmailRow" runat="server">
<asp:Label ID="lblDailyJournalEmail" runat="server" Text="Daily Journal Email" />
<tr:SimpleCheckBox ID="cbDailyJournalEmail" runat="server" OnCheckedChanged="cbEnableDailyJournalEmail_CheckedChanged" AutoPostBack="true" />
</div>
<div id="rowEmailProtectionReportFrequency" runat="server">
<asp:Label ID="locEmailProtectionReportFrequency" runat="server" Text="Email Protection Report Frequency" />
<tr:BootstrapDropDownList ID="ddlEmailProtectionReportFrequency" runat="server" />
</div>
<asp:Localize ID="locMailboxType" runat="server" Text="Mailbox Type" />
<asp:Literal ID="litMailboxType" runat="server" Text="Mailbox Type" />
<asp:LinkButton ID="btnChangeMailboxTypePopup" runat="server" />
<asp:Label ID="lblRoleAssignmentPolicy" runat="server" Text="Role Assignment Policy" />
<tr:BootstrapDropDownList ID="ddlRoleAssignmentPolicy" runat="server" />
<asp:Label ID="lblRetentionPolicy" runat="server" Text="Retention Policy" />
<tr:BootstrapDropDownList ID="ddlRetentionPolicy" runat="server" />
<asp:Label ID="lblAddressBookPolicy" runat="server" Text="Address Book Policy" />
<tr:BootstrapDropDownList ID="ddlAddressBookPolicy" runat="server" />
<asp:Label ID="lblEmailSignature" runat="server" Text="Email Signature" />
<tr:BootstrapDropDownList ID="ddlEmailSignatures" runat="server" />
<uc:ExchangeOnlineUm ID="umPolicySelector" runat="server" />
<uc:ExchangeOnlineToggle ID="toOwa" runat="server" OptionText="OWA" />
<uc:ExchangeOnlineToggle ID="toImap" runat="server" OptionText="IMAP" />
<uc:ExchangeOnlineToggle ID="toPop" runat="server" OptionText="POP" />
<uc:ExchangeOnlineToggle ID="toMapi" runat="server" OptionText="MAPI" />
<uc:ExchangeOnlineToggle ID="toLitigationHold" runat="server" OptionText="Litigation Hold" />
<uc:ExchangeOnlineToggle ID="toArchiving" runat="server" OptionText="Archiving" />
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="lblMobileDevices" runat="server" Text="Mobile Devices" />
<asp:LinkButton ID="lnkActiveSync" runat="server" OnClick="lnkActiveSync_Click" />
<asp:LinkButton ID="lnkOwaForDevice" runat="server" OnClick="lnkOwaForDevice_Click" />
<asp:Panel ID="ChangeMailboxTypePanel" runat="server" />
<asp:Localize ID="locConvertMailboxHeader" runat="server" Text="Convert Mailbox Header" />
<asp:Literal ID="litConvertMailbox" runat="server" Text="Convert Mailbox" />
<uc:ExchangeOnlineMailboxTypeSelector ID="selMailboxType" runat="server" />
<tr:SimpleButton ID="btnConvertMailbox" runat="server" Text="Convert Mailbox" OnClick="btnConvertMailbox_Click" />
<tr:SimpleButton ID="btnConvertMailboxCancel" runat="server" Text="Cancel" />
<ajax:ModalPopupExtender ID="ChangeMailboxTypeModal" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
