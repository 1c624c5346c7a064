<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.AzureBillingPolicyEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="AzureBillingPolicyPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblPartnerType" runat="server" Text="Partner Type" />
<tr:BootstrapDropDownList ID="ddlPartnerType" OnDataBinding="ddlPartnerType_DataBinding" runat="server" />
<asp:Label ID="lblStartBillingDay" runat="server" Text="Start Billing Day" />
<asp:TextBox ID="txtStartBillingDay" runat="server" />
<asp:RequiredFieldValidator ID="valRequireMaxLength" runat="server" ControlToValidate="txtStartBillingDay" ErrorMessage="Enter the start billing day" />
<asp:RangeValidator ID="valRange" runat="server" ControlToValidate="txtStartBillingDay" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Start billing day must be a whole number of 0 or more" />
<asp:Label ID="lblBudgetDefault" runat="server" Text="Budget Default" />
<asp:TextBox ID="txtBudgetDefault" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtBudgetDefault" ErrorMessage="Enter the default budget" />
<asp:RangeValidator ID="RangeValidator1" runat="server" ControlToValidate="txtBudgetDefault" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Default budget must be a whole number of 0 or more" />
<asp:Label ID="lblAzureCreditInterval" runat="server" Text="Azure Credit Interval" />
<asp:TextBox ID="txtAzureCreditInterval" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtAzureCreditInterval" ErrorMessage="Enter the Azure credit interval" />
<asp:RangeValidator ID="RangeValidator4" runat="server" ControlToValidate="txtAzureCreditInterval" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Azure credit interval must be a whole number of 0 or more" />
<asp:Label ID="lblSubscriptionType" runat="server" Text="Subscription Type" />
<tr:BootstrapDropDownList ID="ddlSubscriptionType" OnDataBinding="ddlSubscriptionType_DataBinding" runat="server" />
<div id="divGranularity" runat="server"></div>
<asp:Label ID="lblGranularity" runat="server" Text="Granularity" />
<tr:BootstrapDropDownList ID="ddlGranularity" OnDataBinding="ddlGranularity_DataBinding" runat="server" />
<asp:Label ID="lblMaxConsumptionLimit" runat="server" Text="Max Consumption Limit" />
<asp:TextBox ID="txtMaxConsumptionLimit" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtMaxConsumptionLimit" ErrorMessage="Enter the max consumption limit" />
<asp:RangeValidator ID="RangeValidator2" runat="server" ControlToValidate="txtMaxConsumptionLimit" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Max consumption limit must be a whole number of 0 or more" />
<asp:Label ID="lblWaringPercentage" runat="server" Text="Waring Percentage" />
<asp:TextBox ID="txtWaringPercentage" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtWaringPercentage" ErrorMessage="Enter the warning percentage" />
<asp:RangeValidator ID="RangeValidator3" runat="server" ControlToValidate="txtWaringPercentage" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Warning percentage must be a whole number of 0 or more" />
<asp:Label ID="lblAzureBudgetExceedAlert" runat="server" Text="Azure Budget Exceed Alert" />
<tr:BootstrapDropDownList ID="ddlAzureBudgetExceedAlert" runat="server" />
<asp:Label ID="lblAzureBudgetWarningAlert" runat="server" Text="Azure Budget Warning Alert" />
<tr:BootstrapDropDownList ID="ddlAzureBudgetWarningAlert" runat="server" />
<asp:Label ID="lblDefaultAdminName" runat="server" Text="Default Admin Name" />
<asp:TextBox ID="txtAdminUsername" runat="server" />
<asp:Label ID="lblCollectAdditionalSubscriptions" runat="server" Text="Collect Additional Subscriptions" />
<tr:SimpleCheckBox ID="chkCollectAdditionalSubscriptions" runat="server" />
