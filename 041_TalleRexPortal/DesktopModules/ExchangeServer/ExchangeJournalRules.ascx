<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeJournalRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<h2><asp:Localize ID="Localize1" runat="server" Text="Journal Rules" /></h2>
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="Button1" runat="server" Text="Create" OnClick="btnCreateList_Click" />
<p><asp:Localize ID="locQuota" runat="server" Text="Journal rules:" /> <tr:QuotaViewer ID="listsQuota" runat="server" /></p>
