<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineStorageUsage" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Exchange Online Storage Usage" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locUsedSize" runat="server" Text="Used Size" />
<asp:LinkButton ID="btnUsedSize" runat="server" OnClick="btnUsedSize_Click" />
<tr:SimpleButton ID="btnRecalculate" runat="server" Text="Recalculate" OnClick="btnRecalculate_Click" />
