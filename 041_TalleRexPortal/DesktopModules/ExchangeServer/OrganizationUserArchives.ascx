<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserArchives" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Timer ID="tasksTimer" runat="server" />
<asp:HiddenField ID="hdUserPrincipalName" runat="server" />
<asp:HiddenField ID="organizationPackageId" runat="server" />
<asp:HiddenField ID="hdArchivingMode" runat="server" />
<asp:HiddenField ID="hdGridRowCounter" runat="server" />
<asp:UpdatePanel ID="archivesUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:GridView ID="gvArchives" runat="server" />
