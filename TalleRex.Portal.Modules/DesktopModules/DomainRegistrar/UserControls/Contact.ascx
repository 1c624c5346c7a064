<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.UserControls.Contact" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls.Locations" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredFirstName" runat="server" ControlToValidate="txtFirstName" ErrorMessage="Enter the first name" />
<asp:Label ID="lblLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:RequiredFieldValidator ID="lastNameValidator" runat="server" ControlToValidate="txtLastName" ErrorMessage="Enter the last name" />
<asp:Label ID="lblMiddleName" runat="server" Text="Middle Name" />
<asp:TextBox ID="txtMiddleName" runat="server" />
<asp:Label ID="lblOrganization" runat="server" Text="Organization" />
<asp:TextBox ID="txtOrganization" runat="server" />
<asp:Label ID="lblJobTitle" runat="server" Text="Job Title" />
<asp:TextBox ID="txtJobTitle" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<tr:EmailControl ID="txtEmail" runat="server" />
<tr:LocationAddress ID="locationAddress" runat="server" />
