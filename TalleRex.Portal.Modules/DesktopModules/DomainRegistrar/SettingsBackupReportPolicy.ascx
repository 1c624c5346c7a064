<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.SettingsBackupReportPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="secPanelSettings" runat="server" />
<asp:Panel ID="PanelSettingsPanel" runat="server" />
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<asp:Localize ID="locTopLevelDomains" runat="server" Text="Top Level Domains" />
<input type="hidden" id="hdnTopLevelDomains" runat="server" />
<asp:TextBox ID="txtTopLevelDomain" runat="server" />
