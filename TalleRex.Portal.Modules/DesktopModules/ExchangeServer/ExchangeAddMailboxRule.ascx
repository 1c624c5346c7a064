<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeAddMailboxRule" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeMailboxRuleControl" Src="~/DesktopModules/ExchangeServer/UserControls/ExchangeMailboxRuleControl.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<uc:ExchangeMailboxRuleControl ID="ruleControl" runat="server" />
