<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxContactInformation" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelFieldBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelFieldBox.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Contact Information" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ExchangeOnlineModelFieldBox ID="Street" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="PostalCode" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="City" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="State" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="Country" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="WorkPhone" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="MobilePhone" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="Fax" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="Office" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="HomePhone" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="WebPage" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="NotesBox" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
