<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.ChangeLicenseLine" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblLicenseName" runat="server" Text="License Name" />
<asp:HiddenField ID="HdLicenseOfferId" runat="server" />
<asp:LinkButton ID="externalLicense" runat="server" Text="External license" />
<tr:BootstrapDropDownList ID="ddlLicenses" runat="server" OnSelectedIndexChanged="ddlLicenses_OnSelectedIndexChanged" />
<div id="spanDeleteNewLicense" runat="server"><asp:LinkButton ID="lnkDeleteNewLicense" runat="server" Text="Delete" OnClick="lnkDeleteNewLicense_OnClick" /></div>
<tr:SimpleCheckBox ID="chbRemove" runat="server" />
