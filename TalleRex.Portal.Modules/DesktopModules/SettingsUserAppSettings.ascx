<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsBelnetiaPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="secPanelSettings" runat="server" />
<asp:Panel ID="PanelSettingsPanel" runat="server" />
<asp:Label ID="lblNotContactedDays" runat="server" Text="Not Contacted Days" />
<asp:TextBox ID="txtNotContactedDays" runat="server" />
