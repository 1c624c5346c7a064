<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxUsage" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelFieldBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelFieldBox.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Usage" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_usage" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="General" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="LitigationHoldDurationFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="StorageSize" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="MaxReceiveSizeFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="MaxSendSizeFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="WhenCreatedFieldBox" runat="server" />
<uc:ExchangeOnlineModelFieldBox ID="WhenChangedFieldBox" runat="server" />
