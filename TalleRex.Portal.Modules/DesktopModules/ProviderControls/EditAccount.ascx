<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ProviderControls.CerberusFTP6_EditAccount" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblAccessRights" runat="server" Text="Access Rights" />
<tr:SimpleCheckBox ID="chkRead" runat="server" />
<tr:SimpleCheckBox ID="chkWrite" runat="server" />
