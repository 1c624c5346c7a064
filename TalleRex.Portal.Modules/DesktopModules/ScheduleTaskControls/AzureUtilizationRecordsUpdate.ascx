<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AzureUtilizationRecordsUpdate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblDaysFromCurrent" runat="server" Text="Days From Current" />
<asp:TextBox ID="txtDaysFromCurrent" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:Label ID="lblNotifyOnFail" runat="server" Text="Notify On Fail" />
<tr:SimpleCheckBox ID="chkNotifyOnFail" runat="server" />
<asp:Label ID="lblNotifyOnSuccess" runat="server" Text="Notify On Success" />
<tr:SimpleCheckBox ID="chkNotifyOnSuccess" runat="server" />
<div id="divCollectAdditionalSubscriptions" runat="server">
<asp:Label ID="lblCollectAdditionalSubscriptions" runat="server" Text="Collect Additional Subscriptions" />
<tr:SimpleCheckBox ID="chkCollectAdditionalSubscriptions" runat="server" />
</div>
