<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailBoxes" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoMailboxListActions" Src="~/DesktopModules/ExchangeOnline/UserControls/EoMailboxListActions.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnCreateMailbox" runat="server" Text="Create Mailbox" OnClick="btnCreateMailbox_Click" />
<uc:EoMailboxListActions ID="eoMailboxListActions" runat="server" />
<asp:CheckBox ID="chkMailboxes" Text="Mailboxes" OnLoad="chkMailboxes_Load" runat="server" />
<asp:CheckBox ID="chkResourceMailboxes" Text="Resource Mailboxes" OnLoad="chkResourceMailboxes_Load" runat="server" />
<asp:CheckBox ID="chkSharedMailboxes" Text="Shared Mailboxes" OnLoad="chkSharedMailboxes_Load" runat="server" />
<asp:HiddenField ID="AccountTypes" OnLoad="AccountTypes_Load" runat="server" />
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
