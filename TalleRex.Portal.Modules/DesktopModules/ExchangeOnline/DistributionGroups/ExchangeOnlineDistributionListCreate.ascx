<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.DistributionGroups.ExchangeOnlineDistributionListCreate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Create Distribution List" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<asp:Localize ID="locAccount" runat="server" Text="Account" />
<tr:EmailAddress ID="email" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<uc:ExchangeOnlineAccountSelector ID="eoManager" runat="server" MailboxesEnabled="true" SelectionMode="Multiple" />
<asp:CustomValidator ID="valManager" runat="server" OnServerValidate="valManager_ServerValidate" ErrorMessage="Select at least one manager" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
