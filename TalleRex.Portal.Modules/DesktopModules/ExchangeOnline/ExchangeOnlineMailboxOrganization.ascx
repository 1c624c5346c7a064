<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxOrganization" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelFieldBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelFieldBox.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelComboBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelComboBox.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Organization" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_organization" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="General" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="TitleFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="DepartmentFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="CompanyFieldBox" runat="server" />
<uc:ExchangeOnlineModelComboBox ID="ManagerComboBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="DirectReportsFieldBox" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
