<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.RestoreEncryption" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:CollapsiblePanel ID="RestoreKey" runat="server" />
<asp:Panel ID="RestoreKeyPanel" runat="server" />
<asp:Localize ID="lblRestore" runat="server" Text="Restore" />
<asp:Label ID="lblRestoreWithPasswordNote" runat="server" Text="Restore With Password Note" />
<asp:Localize ID="lblRestoreWithPassword" runat="server" Text="Restore With Password" />
<asp:Button ID="btnRestoreWithPassword" OnClick="btnRestoreWithPassword_OnClick" runat="server" Text="Restore with Password" />
<uc:PasswordControl ID="txtRestoreWithPassword" runat="server" />
