<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxGeneral" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelFieldBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelFieldBox.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox General Settings" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_general" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="General" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="FirstNameFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="LastNameFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="InitailsFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="DisplayNameFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="AliasFieldBox" runat="server" />
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="lblHideFromAdressBook" runat="server" Text="Hide From Adress Book" />
<asp:CheckBox ID="chkHideFromAdressBook" Text="Hide From Address Book" runat="server" />
<asp:Button ID="EditAttributesTableButton" runat="server" Text="Edit Attributes" OnClick="EditAttributesTableButton_Click" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
