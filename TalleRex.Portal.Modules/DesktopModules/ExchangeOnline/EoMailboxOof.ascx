<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoMailboxOof" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Out of Office" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_outofoffice" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="General" runat="server" />
<tr:SimpleCheckBox ID="chkOooEnabled" runat="server" />
<asp:Panel ID="Dates" runat="server">
<asp:Localize ID="locStartDate" runat="server" Text="Start Date" />
<asp:TextBox ID="txtStartDate" runat="server" />
<asp:Localize ID="locEndDate" runat="server" Text="End Date" />
<asp:TextBox ID="txtEndDate" runat="server" />
</asp:Panel>
<asp:Panel ID="Messages" runat="server" />
<asp:Localize ID="locExternalMessage" runat="server" Text="External Message" />
<uc:CynedexCKEditor ID="txtExternalMessage" runat="server" />
<tr:SimpleButton ID="btnCopy" runat="server" Text="Copy" />
<asp:Localize ID="locInternalMessage" runat="server" Text="Internal Message" />
<uc:CynedexCKEditor ID="txtInternalMessage" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
