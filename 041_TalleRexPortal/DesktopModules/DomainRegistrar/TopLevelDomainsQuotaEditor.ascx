<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.TopLevelDomainsQuotaEditor" %>
<asp:CheckBoxList ID="cxlDomains" runat="server" />
