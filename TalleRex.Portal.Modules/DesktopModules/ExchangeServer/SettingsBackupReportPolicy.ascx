<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.SettingsBackupReportPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="secPanelSettings" runat="server" />
<asp:Panel ID="PanelSettingsPanel" runat="server" />
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<asp:Localize ID="locMaxLastSeenDaysCount" runat="server" Text="Max Last Seen Days Count" />
<asp:TextBox ID="txtMaxLastSeenDaysCount" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMaxLastSeenDaysCount" runat="server" ControlToValidate="txtMaxLastSeenDaysCount" ErrorMessage="Enter the maximum number of days since last seen" />
<asp:RegularExpressionValidator ID="valRegexMaxLastSeenDaysCount" runat="server" ControlToValidate="txtMaxLastSeenDaysCount" ValidationExpression="\d+" ErrorMessage="Enter a valid maximum number of days since last seen" />
<asp:Localize ID="locMinRestorePointsCount" runat="server" Text="Min Restore Points Count" />
<asp:TextBox ID="txtMinRestorePointsCount" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMinRestorePointsCount" runat="server" ControlToValidate="txtMinRestorePointsCount" ErrorMessage="Enter the minimum number of restore points" />
<asp:RegularExpressionValidator ID="valRegexMinRestorePointsCount" runat="server" ControlToValidate="txtMinRestorePointsCount" ValidationExpression="\d+" ErrorMessage="Enter a valid minimum number of restore points" />
<asp:Localize ID="locMinCopiesCount" runat="server" Text="Min Copies Count" />
<asp:TextBox ID="txtMinCopiesCount" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMinCopiesCount" runat="server" ControlToValidate="txtMinCopiesCount" ErrorMessage="Enter the minimum number of copies" />
<asp:RegularExpressionValidator ID="valRegexMinCopiesCount" runat="server" ControlToValidate="txtMinCopiesCount" ValidationExpression="\d+" ErrorMessage="Enter a valid minimum number of copies" />
