<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.VdcAddExternalAddress" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:AllocatePackageIPAddresses ID="allocateAddresses" runat="server" />
