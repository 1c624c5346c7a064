<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AzureUtilizationRecordsRestore" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblMonthFromCurrent" runat="server" Text="Month From Current" />
<asp:TextBox ID="txtMonthForRestore" runat="server" />
<tr:BootstrapDropDownList ID="ddlMonthForRestore" OnDataBinding="ddlMonthForRestore_OnDataBinding" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:Label ID="lblNotifyOnFail" runat="server" Text="Notify On Fail" />
<tr:SimpleCheckBox ID="chkNotifyOnFail" runat="server" />
<asp:Label ID="lblNotifyOnSuccess" runat="server" Text="Notify On Success" />
<tr:SimpleCheckBox ID="chkNotifyOnSuccess" runat="server" />
