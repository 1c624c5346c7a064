<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.AzureBudgetExceedView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCustomer" runat="server" Text="Customer" />
<asp:TextBox ID="txtCustomerItemId" runat="server" />
<tr:BootstrapDropDownList ID="ddlCustomerItemId" OnDataBinding="ddlCustomerItemId_DataBinding" runat="server" />
<asp:Label ID="lblSendToAdmin" runat="server" Text="Send To Admin" />
<asp:CheckBox ID="chkSendToAdmin" Text="Send To Admin" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
