<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.VdcAuditLog" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:AuditLogControl ID="auditLog" runat="server" />
