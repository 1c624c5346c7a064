<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LicensingRequest" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:CollapsiblePanel ID="secGetLicense" runat="server" />
<asp:Panel ID="panGetLicense" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:TextBox ID="txtCompanyName" runat="server" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:TextBox ID="txtAddress" runat="server" />
<tr:BootstrapDropDownList ID="ddlCountry" runat="server" />
<asp:TextBox ID="txtCity" runat="server" />
<asp:TextBox ID="txtState" runat="server" />
<asp:TextBox ID="txtPhone" runat="server" />
<asp:TextBox ID="txtFax" runat="server" />
<asp:TextBox ID="txtWebSite" runat="server" />
<asp:Localize ID="lblMachineSID" runat="server" Text="Machine SID" />
<asp:Button ID="btnGetFreeLicense" runat="server" Text="Get Free License" OnClick="btnGetFreeLicense_Click" />
<asp:HyperLink ID="hlFreeLicenseLimit" runat="server" />
<asp:Button ID="btnGetPremiumLicense" runat="server" Text="Get Premium License" OnClick="btnGetPremiumLicense_Click" />
<asp:HyperLink ID="hlPremiumLicenseLimit" runat="server" />
<asp:Button ID="Button1" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
