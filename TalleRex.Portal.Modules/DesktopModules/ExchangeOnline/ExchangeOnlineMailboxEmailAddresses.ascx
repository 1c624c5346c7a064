<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxEmailAddresses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoEmailAddressesList" Src="~/DesktopModules/ExchangeOnline/DistributionGroups/UserControls/EoEmailAddressesList.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Email Addresses" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_emailaddresses" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:EoEmailAddressesList ID="eoAddresses" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
