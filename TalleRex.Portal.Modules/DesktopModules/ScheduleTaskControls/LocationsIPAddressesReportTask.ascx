<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.LocationsIPAddressesReportTask" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblEmailToNotify" runat="server" Text="Email To Notify" />
<asp:TextBox ID="txtEmailToNotify" runat="server" />
<tr:SimpleCheckBox ID="cbIncludeAllIPAddresses" runat="server" />
