<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.DistributionGroups.ExchangeOnlineDistributionGroupsGeneralSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="uc" TagName="EoDistributionListTabs" Src="~/DesktopModules/ExchangeOnline/DistributionGroups/UserControls/EoDistributionListTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Distribution Group General Settings" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:EoDistributionListTabs ID="tabs" runat="server" SelectedTab="eo_dlists_general_settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<tr:SimpleCheckBox ID="chkHideAddressBook" runat="server" />
<asp:Localize ID="locManager" runat="server" Text="Manager" />
<uc:ExchangeOnlineAccountSelector ID="eoManager" runat="server" MailboxesEnabled="true" SelectionMode="Multiple" />
<asp:CustomValidator ID="valManager" runat="server" OnServerValidate="valManager_ServerValidate" ErrorMessage="Select at least one manager" />
<asp:Localize ID="locMembers" runat="server" Text="Members" />
<uc:ExchangeOnlineAccountList ID="Members" runat="server" ShowDistributionListMembers="true" LoadMailboxes="true" />
<asp:Localize ID="locNotes" runat="server" Text="Notes" />
<asp:TextBox ID="txtNotes" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
