<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AzureConsumedReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCustomer" runat="server" Text="Customer" />
<asp:TextBox ID="txtCustomerItemId" runat="server" />
<tr:BootstrapDropDownList ID="ddlCustomerItemId" OnDataBinding="ddlCustomerItemId_DataBinding" runat="server" />
<asp:Label ID="lblIncludeCurrentPeriod" runat="server" Text="Include Current Period" />
<asp:CheckBox ID="chkIncludeCurrentPeriod" Text="Include Current Period" runat="server" />
<asp:Label ID="lblEnableLastPeriod" runat="server" Text="Enable Last Period" />
<asp:CheckBox ID="chkIncludeLastPeriod" Text="Include Last Period" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
