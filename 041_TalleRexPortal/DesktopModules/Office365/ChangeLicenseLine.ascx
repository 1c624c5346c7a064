<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.ChangeLicenseLine" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblLicenseName" runat="server" Text="License Name" />
<asp:HiddenField ID="HdLicenseOfferId" runat="server" />
<asp:LinkButton ID="externalLicense" runat="server" />
<tr:BootstrapDropDownList ID="ddlLicenses" runat="server" />
<div id="spanDeleteNewLicense" runat="server"></div>
<asp:LinkButton ID="lnkDeleteNewLicense" runat="server" />
<tr:SimpleCheckBox ID="chbRemove" runat="server" />
