<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.TopLevelDomainsQuotaEditor" %>
<asp:CheckBoxList ID="cxlDomains" OnSelectedIndexChanged="cxlDomains_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
