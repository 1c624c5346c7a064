<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxMailTip" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelFieldBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelFieldBox.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Mail Tip" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_mailtip" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ExchangeOnlineModelFieldBox ID="MailTip" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
