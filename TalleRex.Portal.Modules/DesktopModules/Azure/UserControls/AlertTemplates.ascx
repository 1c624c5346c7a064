<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.UserControls.AlertTemplates" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:UpdateProgress ID="updateProgress1" runat="server"><ProgressTemplate></ProgressTemplate></asp:UpdateProgress>
<asp:UpdatePanel ID="AlertTemplatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdTemplateId" runat="server" />
<div id="errorMessagePanel" runat="server">
<div id="errorMessage" runat="server"></div>
</div>
<tr:CollapsiblePanel ID="colAlertDetails" runat="server" />
<asp:Panel ID="panelAlertDetails" runat="server" />
<asp:Label ID="lblRuleType" runat="server" Text="Rule Type" />
<asp:DropDownList ID="ddlRuleType" OnSelectedIndexChanged="ddlRuleType_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:Label ID="lblEnableTemplate" runat="server" Text="Enable Template" />
<tr:SimpleCheckBox ID="chbEnableTemplate" runat="server" />
<asp:Label ID="lblDisablingOnCustomerLevel" runat="server" Text="Disabling On Customer Level" />
<tr:SimpleCheckBox ID="chbDisablingOnCustomerLevel" runat="server" />
<div id="fgTenant" runat="server">
<asp:Label ID="lblTenant" runat="server" Text="Tenant" />
<asp:ListBox ID="ddlTenants" runat="server" OnSelectedIndexChanged="ddlTenants_SelectedIndexChanged" AutoPostBack="true" DataTextField="Text" DataValueField="Value" />
</div>
<div id="fgAlertTarget" runat="server">
<asp:Label ID="lblAlertTarget" runat="server" Text="Alert Target" />
<asp:ListBox ID="ddlResourceTypeList" runat="server" OnSelectedIndexChanged="ddlResourceType_OnSelectedIndexChanged" AutoPostBack="true" />
</div>
<asp:Label ID="lblRuleName" runat="server" Text="Rule Name" />
<asp:TextBox ID="txtRuleName" runat="server" />
<asp:Label ID="lblRuleDescription" runat="server" Text="Rule Description" />
<asp:TextBox ID="txtRuleDescription" runat="server" />
<tr:CollapsiblePanel ID="colAction" runat="server" />
<asp:Panel ID="panelAction" runat="server" />
<asp:Label ID="lblEmails" runat="server" Text="Emails" />
<asp:TextBox ID="txtEmails" runat="server" />
<tr:CollapsiblePanel ID="colActivityLogConditions" runat="server" />
<asp:Panel ID="panelActivityLogConditions" runat="server">
<asp:Label ID="lblCategory" runat="server" Text="Category" />
<asp:DropDownList ID="ddlCategory" runat="server" />
<asp:Label ID="lblOperation" runat="server" Text="Operation" />
<asp:DropDownList ID="ddlOperationsList" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblAlertLogicActivityLog" runat="server" Text="Alert Logic Activity Log" />
<asp:Label ID="lblEventLevel" runat="server" Text="Event Level" />
<asp:DropDownList ID="ddlEventLevel" runat="server" />
<asp:Label ID="lblStatus" runat="server" Text="Status" />
<asp:DropDownList ID="ddlStatus" runat="server" />
<asp:Label ID="lblEventInitiatedBy" runat="server" Text="Event Initiated By" />
<asp:TextBox ID="txtEventInitiatedBy" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="colMetricAlertConditions" runat="server" />
<asp:Panel ID="panelMetricAlertConditions" runat="server">
<asp:Label ID="lblMetric" runat="server" Text="Metric" />
<asp:DropDownList ID="ddlMetric" OnSelectedIndexChanged="ddlMetric_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblAlertLogic" runat="server" Text="Alert Logic" />
<asp:Label ID="lblOperator" runat="server" Text="Operator" />
<asp:DropDownList ID="ddlOperator" runat="server" />
<asp:Label ID="lblAggregationType" runat="server" Text="Aggregation Type" />
<asp:DropDownList ID="ddlAggregationType" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblThreshold" runat="server" Text="Threshold" />
<asp:Label ID="lblUnit" runat="server" Text="Unit" />
<asp:TextBox ID="txtThreshold" runat="server" />
<asp:Label ID="lblSchedule" runat="server" Text="Schedule" />
<asp:Label ID="lblPeriod" runat="server" Text="Period" />
<asp:DropDownList ID="ddlPeriod" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblFrequency" runat="server" Text="Frequency" />
<asp:DropDownList ID="ddlFrequency" runat="server" />
<asp:Label ID="lblSeverityMetricsAlert" runat="server" Text="Severity Metrics Alert" />
<asp:DropDownList ID="ddlSeverityMetricsAlert" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="colLogAlertConditions" runat="server" />
<asp:Panel ID="panelLogAlertConditions" runat="server">
<asp:HiddenField ID="hdSavedSearchId" runat="server" />
<div id="fgSavedSearches" runat="server">
<asp:Label ID="lblSavedSearches" runat="server" Text="Saved Searches" />
<asp:ListBox ID="ddlSavedSearches" OnSelectedIndexChanged="ddlSavedSearches_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
</div>
<asp:Label ID="lblSearchQuery" runat="server" Text="Search Query" />
<asp:TextBox ID="txtQuery" runat="server" />
<asp:Label ID="lblAlertLogicAnalytics" runat="server" Text="Alert Logic Analytics" />
<asp:Label ID="lblBasedOn" runat="server" Text="Based On" />
<asp:DropDownList ID="ddlBasedOn" runat="server" />
<asp:Label ID="lvlCondition" runat="server" />
<asp:DropDownList ID="ddlConditionAnalytics" runat="server" />
<asp:Label ID="lblThresholdAnalytics" runat="server" Text="Threshold Analytics" />
<asp:TextBox ID="txtThresholdAnalytics" runat="server" />
<asp:Label ID="lblScheduleAnalytics" runat="server" Text="Schedule Analytics" />
<asp:Label ID="lblPeriodAnalytics" runat="server" Text="Period Analytics" />
<asp:TextBox ID="txtPeriod" runat="server" />
<asp:Label ID="lblFrequencyAnalytics" runat="server" Text="Frequency Analytics" />
<asp:TextBox ID="txtFrequency" runat="server" />
<asp:Label ID="lblCustomEmailSubject" runat="server" Text="Custom Email Subject" />
<asp:TextBox ID="txtCustomEmailSubject" runat="server" />
<asp:Label ID="lblSeverityLogAlert" runat="server" Text="Severity Log Alert" />
<asp:DropDownList ID="ddlSeverityLogAlert" runat="server" />
</asp:Panel>
<tr:SimpleButton ID="btnEditOk" OnClick="btnEditOk_OnClick" runat="server" Text="OK" />
<tr:SimpleButton ID="btnEditCancel" runat="server" Text="Cancel" />
<asp:UpdateProgress ID="updateProgress2" runat="server"><ProgressTemplate></ProgressTemplate></asp:UpdateProgress>
<asp:UpdatePanel ID="CreateAlertRulePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdTemplateName" runat="server" />
<asp:HiddenField ID="hdTemplateIdForCreate" runat="server" />
<asp:Label ID="lblResourceGroup" runat="server" Text="Resource Group" />
<asp:DropDownList ID="ddlResourceGroup" runat="server" DataTextField="Text" DataValueField="Value" OnSelectedIndexChanged="dlResourceGroup_OnSelectedIndexChanged" AutoPostBack="true" />
<div id="fgResourceGroupName" runat="server">
<asp:Label ID="lblResourceGroupName" runat="server" Text="Resource Group Name" />
<asp:TextBox ID="txtResourceGroupName" runat="server" />
</div>
<div id="fgLocationName" runat="server">
<asp:Label ID="lblLocation" runat="server" Text="Location" />
<asp:DropDownList ID="ddlAzureLocation" runat="server" DataTextField="Text" DataValueField="Value" />
</div>
<tr:SimpleButton ID="btCreateAlertRule" OnClick="btCreateAlertRule_OnClick" runat="server" Text="Create Alert Rule" />
<tr:SimpleButton ID="btCancelCreating" runat="server" Text="Cancel" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="AlertTemplatesTable" runat="server" OnRowCommand="gvUsers_RowCommand">
  <cdt:Column ID="ColumnEdit" />
  <cdt:Column ID="ColumnType" DisplayName="Type" />
  <cdt:Column ID="ColumnName" DisplayName="Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnDescription" DisplayName="Description" />
  <cdt:Column ID="ColumnResourceType" DisplayName="Resource Type" PropertyName="ResourceType" Sorted="true" />
  <cdt:Column ID="ColumnAlertType" DisplayName="Classification" PropertyName="AlertType" Sorted="true" />
  <cdt:Column ID="ColumnEmails" DisplayName="E-mail Addresses" />
  <cdt:Column ID="ColumnEnabled" DisplayName="Enabled" />
  <cdt:Column ID="ColumnCustomerActivation" DisplayName="Customer Activation" />
  <cdt:Column ID="ColumnActivate" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Alert Templates" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<script type="text/javascript">
    // The templates table's links, posted back to the targets that Page_Load reads: edit, delete, and the rule for
    // the template's resource group ("id|name|item|user|group"), or, with no group, the panel that offers the groups.
    function EditTemplate(templateId) { __doPostBack('<%= AlertTemplatePanel.ID %>', templateId); }
    function DeleteTemplate(templateIdAndName) { __doPostBack('delete', templateIdAndName); }
    function CreateOrUpdateRule(argument) {
        __doPostBack(argument.split('|')[4] ? 'CreateOrUpdateAlertRule' : '<%= CreateAlertRulePanel.ID %>', argument);
    }
</script>
