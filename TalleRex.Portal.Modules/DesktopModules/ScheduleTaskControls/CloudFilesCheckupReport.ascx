<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.CloudFilesCheckupReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:Label ID="lblCustomer" runat="server" Text="Customer" />
<asp:TextBox ID="txtCustomerItemId" runat="server" />
<tr:BootstrapDropDownList ID="ddlCustomerItemId" OnDataBinding="ddlCustomerItemId_DataBinding" runat="server" />
<asp:Label ID="lblSendGlobalReport" runat="server" Text="Send Global Report" />
<tr:SimpleCheckBox ID="chkSendGlobalReport" runat="server" />
