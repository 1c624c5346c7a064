<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineAddMailboxRule" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxRuleControl" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxRuleControl.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<uc:ExchangeOnlineMailboxRuleControl ID="ruleControl" runat="server" />
