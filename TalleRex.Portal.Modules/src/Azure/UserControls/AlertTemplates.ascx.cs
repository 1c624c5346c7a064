/*
 * Manages Azure alert templates in a portal panel and turns them into alert rules in a chosen
 * resource group. Page_Load routes client postbacks by __EVENTTARGET: it opens the template editor
 * for a new or existing template, deletes a template, creates rules directly, or fills the
 * resource-group dialog. The editor form has three condition panels picked by rule type (activity
 * log, metric, log alert), and btnEditOk_OnClick saves through the service call for that type.
 * Dropdown handlers chain tenant to resource types, then to operations, metrics or saved searches,
 * and a metric to its aggregations and periods. The resolved user id is cached in _userId and
 * metric definitions in _metrics for the current request.
 */
namespace TalleRex.Portal.Azure.UserControls
{
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.OS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using nsc = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using AzureRM = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Portal.SkinControls;
using TalleRex.Extensions;

    public partial class AlertTemplates : TalleRexModuleBase
    {
        /// <summary>
        /// Text of the one extra entry that BindResourceGroups appends; its value is empty, so
        /// choosing it shows the fields for a new group name and location.
        /// </summary>
        private const string CreateNewResourceGroup = "Create New Resource Group...";
        private const string EnterResourceGroupName = "Enter Resource Group Name for new Rules...";

        /// <summary>
        /// Holds the id resolved by UserId; 0 means not yet resolved, so every read of UserId
        /// retries the lookups until a positive id is found.
        /// </summary>
        private int _userId;

        /// <summary>
        /// Backing cache for Metrics; ddlResourceType_OnSelectedIndexChanged sets it to null so the
        /// next read fetches definitions for the new resource type.
        /// </summary>
        private nsc.MetricDefinition[] _metrics;

        /// <summary>
        /// The four target checks are separate ifs, so each postback runs whichever branch matches
        /// its __EVENTTARGET, and the message box and error panel are cleared first on every
        /// request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
            messageBox.HideMessage();
            errorMessagePanel.Visible = false;

            // With UserId 5 and item 12 the grid calls
            // "api/AzureAlertTemplates/GetAlertTemplates?UserID=5&ItemID=12"; the first read of
            // UserId here may trigger service lookups.
            AlertTemplatesTable.ApiUrl = string.Format("api/AzureAlertTemplates/GetAlertTemplates?UserID={0}&ItemID={1}", UserId, PanelRequest.ItemID);


            // The argument is "add" or a template id, and it is kept in hdTemplateId so
            // btnEditOk_OnClick knows whether to create ("0") or update.
            if (Request["__EVENTTARGET"] == AlertTemplatePanel.ID)
            {
                var templateId = Request["__EVENTARGUMENT"];

                if (templateId == "add")
                {
                    hdTemplateId.Value = "0";
                    ResetTemplateForm(true);
                }
                else
                {
                    hdTemplateId.Value = templateId;
                    BindAlertTemplate(templateId);
                }

                AlertTemplatePanel.Update();
            }
                    
            // The argument has the form "id|name" and is parsed by DeleteTemplate.
            if (Request["__EVENTTARGET"] == "delete")
            {
                var strTemplateId = Request["__EVENTARGUMENT"];
                DeleteTemplate(strTemplateId);                 
            }
                    
            // The argument is pipe-separated; CreateOrUpdateAlertRules(string) reads the template
            // id at index 0, the name at index 1 and the resource group at index 4.
            if (Request["__EVENTTARGET"] == "CreateOrUpdateAlertRule")
            {
                var param = Request["__EVENTARGUMENT"];
                CreateOrUpdateAlertRules(param);
            }

            // The argument is "id|name" and is kept in hidden fields so btCreateAlertRule_OnClick
            // can read it on the dialog's own postback.
            if (Request["__EVENTTARGET"] == CreateAlertRulePanel.ID)
            {
                var commandArgument = Request["__EVENTARGUMENT"];
                BindResourceGroups(commandArgument);
            }
        }

        /// <summary>
        /// Groups returned by the service become items whose value is the group name when they have
        /// a location, and the appended entry has an empty value. Example: one group "rg1" with a
        /// location gives items rg1/"rg1" and "Create New Resource Group..."/"". With no groups,
        /// only "Enter Resource Group Name for new Rules..." is listed and the name and location
        /// fields are shown right away.
        /// </summary>
        private void BindResourceGroups(string commandArgument)
        {
            // Empty pieces are dropped by the split; index 0 is the template id and index 1 its
            // name.
            string[] args = commandArgument.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            hdTemplateIdForCreate.Value = args[0];
            hdTemplateName.Value = args[1];
            var groups = ES.Services.MicrosoftOnline.GetAzureResourceGroups(PanelRequest.ItemID).ToList();

            bool noGroups = !groups.Any();
            groups.Add(new AzureRM.AzureResourceGroup()
            {
                Name = noGroups ? EnterResourceGroupName : CreateNewResourceGroup,
                LocationName = ""
            });

            var resurceGroupByName =
                groups.Select(rg => new ListItem
                {
                    Value = !string.IsNullOrEmpty(rg.LocationName) ? rg.Name ?? "" : "",
                    Text = rg.Name
                })
                .ToList();
            ddlResourceGroup.DataSource = resurceGroupByName;
            ddlResourceGroup.DataBind();

            // Only locations that offer the "alertrules" type of the "Microsoft.Insights" provider
            // are offered; item value is the location code and text its display name.
            var locations = ES.Services.MicrosoftOnline.GetAzureLocations(PanelRequest.ItemID, "Microsoft.Insights", "alertrules")
                .Select(location => new ListItem()
                {
                    Value = location.Location,
                    Text = location.Displayname
                });
            ddlAzureLocation.Items.Clear();
            ddlAzureLocation.DataSource = locations;
            ddlAzureLocation.DataBind();

            // With existing groups these fields stay hidden until the empty-valued entry is picked
            // in dlResourceGroup_OnSelectedIndexChanged.
            fgResourceGroupName.Visible = fgLocationName.Visible = noGroups;

            CreateAlertRulePanel.Update();
        }

        /// <summary>
        /// Parses the grid's postback argument and creates rules with no location for a new group,
        /// since this path only names a resource group.
        /// </summary>
        private void CreateOrUpdateAlertRules(string commandArgument)
        {
            string[] args = commandArgument.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            var templateId = (int)Convert.ChangeType(args[0], typeof(int));
            var templateName = (string)Convert.ChangeType(args[1], typeof(string));
            var resourceGroup = (string)Convert.ChangeType(args[4], typeof(string));
            CreateOrUpdateAlertRules(resourceGroup, "", templateId, templateName);
        }

        /// <summary>
        /// Sends one service call for the panel's item and reports the result in the message box
        /// under "AZURE_ALERT_RULE_ADD"; any exception is caught and its server message shown
        /// instead.
        /// </summary>
        private void CreateOrUpdateAlertRules(string resourceGroup, string locationForNewResourceGroup, int templateId, string templateName)
        {
            try
            {
                ES.Services.MicrosoftOnline.CreateOrUpdateAzureAlertRules(PanelRequest.ItemID, resourceGroup, locationForNewResourceGroup, templateId);
                messageBox.ShowSuccessMessage("AZURE_ALERT_RULE_ADD", templateName);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("AZURE_ALERT_RULE_ADD", ex);
            }
        }

        /// <summary>
        /// Resolution order is the cached value, then the request's UserID, then the owner of the
        /// request's space package, then the owner of the package of the organization with the
        /// request's ItemID. If no organization is found the result is 0 and nothing is cached.
        /// </summary>
        private int UserId
        {
            get
            {
                if (_userId > 0)
                    return _userId;

                if (PanelRequest.UserID > 0)
                {
                    _userId = PanelRequest.UserID;
                    return _userId;
                }
                if (PanelRequest.SpaceID > 0)
                {
                    var package = ES.Services.Packages.GetPackage(PanelRequest.SpaceID);
                    _userId = package.UserId;
                    return _userId;
                }
                var organization = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);

                if (organization != null)
                {
                    var package = ES.Services.Packages.GetPackage(organization.PackageId);
                    _userId = package.UserId;
                }
                return _userId;
            }
        }

        /// <summary>
        /// The name part is optional; with only "12" the template is still deleted and the success
        /// message uses an empty name.
        /// </summary>
        private void DeleteTemplate(string commandArgument)
        {
            string[] args = commandArgument.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

            var templateId = (int)Convert.ChangeType(args[0], typeof(int));
            var templateName = args.Length > 1 ? (string)Convert.ChangeType(args[1], typeof(string)) : "";

            try
            {
                ES.Services.MicrosoftOnline.DeleteAzureAlertTemplate(UserId, templateId);
                messageBox.ShowSuccessMessage("AZURE_ALERT_TEMPLATE_DELETE", templateName);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("AZURE_ALERT_TEMPLATE_DELETE", ex);
            }
        }

        /// <summary>
        /// Called with true when adding a template, which rebinds tenants and blanks every field;
        /// called with false on a rule type change, which keeps typed values. In both cases it
        /// re-enables the controls that BindAlertTemplate disables for an existing template.
        /// </summary>
        private void ResetTemplateForm(bool clearValues = true)
        {
            string selectedType = ddlRuleType.SelectedValue;
            SetFormForRuleType(selectedType);

            // Tenant and alert target groups are hidden for log alerts, whose conditions come from
            // a saved search query.
            fgTenant.Visible = selectedType != ((int)nsc.AlertType.LogAlert).ToString();
            fgAlertTarget.Visible = selectedType != ((int)nsc.AlertType.LogAlert).ToString();

            ddlRuleType.Enabled = true;

            // isJustUser is true only when the panel's user is the signed-in effective user with
            // the User role. For a new template such a user gets the customer-level checkbox
            // editable and unchecked; anyone else gets it checked and locked.
            var isJustUser = UserId == PanelSecurity.EffectiveUser.UserId  && PanelSecurity.EffectiveUser.Role == UserRole.User;
            if (clearValues)
            {
                BindTenants();

                txtRuleName.Text = "";
                txtRuleDescription.Text = "";
                txtEmails.Text = "";
                chbDisablingOnCustomerLevel.Checked = !isJustUser;
                chbEnableTemplate.Checked = true;
            }
            chbEnableTemplate.Enabled = true;
            chbDisablingOnCustomerLevel.Enabled = isJustUser;

            ddlResourceTypeList.Enabled = true;

            txtRuleName.Enabled = true;

            // The literals are compared with the same SelectedValue that SetFormForRuleType
            // compares with the numeric AlertType values.
            switch (selectedType)
            {
                case "0": // Activity Log Alert
                    if (clearValues)
                    {
                        ddlCategory.SelectedIndex = 0;
                        ddlEventLevel.SelectedIndex = 0;
                        ddlStatus.SelectedIndex = 0;
                        txtEventInitiatedBy.Text = "";
                    }
                    EnableActivityLogAlertFields(true);
                    break;
                case "1":
                    EnableMetricAlertFields(true);
                    if (clearValues)
                    {
                        ddlMetric.Items.Clear();
                        ddlAggregationType.Items.Clear();
                        txtThreshold.Text = "0";
                        ddlPeriod.Items.Clear();
                    }
                    break;
                case "2":
                    // Saved searches are offered for a new log alert; for an existing one
                    // BindAlertTemplate shows them only to isJustUser.
                    fgSavedSearches.Visible = true;
                    EnableLogAlertFields(true);
                    if (clearValues)
                    {
                        txtQuery.Text = "";
                        hdSavedSearchId.Value = "";
                        txtThresholdAnalytics.Text = "0";
                        txtCustomEmailSubject.Text = "";
                    }
                    break;                
            }
            AlertTemplatePanel.Update();
        }

        /// <summary>
        /// Shows the column and panel of the one alert type whose number equals ruleType and hides
        /// the other two; an unmatched value hides all three.
        /// </summary>
        private void SetFormForRuleType(string ruleType)
        {
            colActivityLogConditions.Visible = panelActivityLogConditions.Visible = ruleType == ((int)nsc.AlertType.ActivityLog).ToString();
            colMetricAlertConditions.Visible = panelMetricAlertConditions.Visible = ruleType == ((int)nsc.AlertType.MetricAlert).ToString();
            colLogAlertConditions.Visible = panelLogAlertConditions.Visible = ruleType == ((int)nsc.AlertType.LogAlert).ToString();
        }

        /// <summary>
        /// The service returns "id|name" strings; "7|Prod" becomes an item with text "Prod" and
        /// value "7". Resource types and operations depend on the tenant, so they are emptied here.
        /// </summary>
        private void BindTenants()
        {
            var tenants = ES.Services.MicrosoftOnline.GetAzureTenants(UserId);
            ddlTenants.DataSource = tenants.Select(t =>
            {
                var options = t.Split('|');
                return new ListItem(options[1], options[0]);//name, id                
            });
            ddlTenants.DataBind();
            ddlResourceTypeList.Items.Clear();
            ddlOperationsList.Items.Clear();
        }

        /// <summary>
        /// Loads an existing template and locks its rule type, resource type and name, then fills
        /// the fields of its type from a second, type-specific service call with the same id.
        /// Condition fields stay editable only for isJustUser.
        /// </summary>
        private void BindAlertTemplate(string templateId)
        {
            var template = ES.Services.MicrosoftOnline.GetAzureAlertTemplate(int.Parse(templateId));
            ddlRuleType.SelectedValue = ((int)template.AlertType).ToString();

            SetFormForRuleType(ddlRuleType.SelectedValue);
            ddlRuleType.Enabled = false;

            ddlResourceTypeList.Items.Clear();
            // The tenant group is hidden when editing, so the resource type list holds just the
            // template's stored type.
            ddlResourceTypeList.Items.Add(new ListItem(template.ResourceType, template.ResourceType));
            ddlResourceTypeList.SelectedValue = template.ResourceType;
            ddlResourceTypeList.Enabled = false;

            txtRuleName.Enabled = false;

            fgTenant.Visible = false;
            fgAlertTarget.Visible = ddlRuleType.SelectedValue != ((int)nsc.AlertType.LogAlert).ToString();
            txtRuleName.Text = template.Name;
            txtRuleDescription.Text = template.Description.Trim();
            txtEmails.Text = template.EmailAddresses;
            
            var isJustUser = UserId == PanelSecurity.EffectiveUser.UserId && PanelSecurity.EffectiveUser.Role == UserRole.User;

            chbDisablingOnCustomerLevel.Checked = template.DisablingOnCustomerLevel;
            // The enable checkbox is editable when the template allows disabling at customer level
            // or the viewer is isJustUser.
            chbEnableTemplate.Enabled = template.DisablingOnCustomerLevel || isJustUser;
            chbEnableTemplate.Checked = template.Enabled;
            chbDisablingOnCustomerLevel.Enabled = isJustUser;


            switch (template.AlertType)
            {
                case nsc.AlertType.ActivityLog:
                    // Operations are bound first so the stored operation name is among the list
                    // items when it is selected below.
                    BindOperations( template.ResourceType );
                    var alActivityLogAlertTemplate = ES.Services.MicrosoftOnline.GetAzureActivityLogAlertTemplate(int.Parse(templateId));

                    ddlCategory.SelectedValue = alActivityLogAlertTemplate.Category;
                    ddlEventLevel.SelectedValue = alActivityLogAlertTemplate.Level;
                    ddlStatus.SelectedValue = alActivityLogAlertTemplate.Status;
                    txtEventInitiatedBy.Text = alActivityLogAlertTemplate.Caller;

                    EnableActivityLogAlertFields(isJustUser);

                    ddlOperationsList.SelectedValue = alActivityLogAlertTemplate.OperationName;

                    break;
                case nsc.AlertType.MetricAlert:
                    var alertMetricsAlertTemplate = ES.Services.MicrosoftOnline.GetAzureMetricAlertTemplate(int.Parse(templateId));

                    // metrics
                    BindMetrics();
                    // Only the first criterion is shown. Its value uses the same "namespace|name"
                    // form as BindMetrics, and BindMetricParameters then fills the aggregation and
                    // period lists before their stored values are selected.
                    ddlMetric.SelectedValue = alertMetricsAlertTemplate.Criterias[0].MetricNameSpace + "|" + alertMetricsAlertTemplate.Criterias[0].MetricName;
                    BindMetricParameters();

                    ddlOperator.SelectedValue = alertMetricsAlertTemplate.Criterias[0].Operator;
                    ddlAggregationType.SelectedValue = alertMetricsAlertTemplate.Criterias[0].Aggregation;
                    // Written after BindMetricParameters, which resets the threshold to "0";
                    // current culture matches the decimal.Parse used on save.
                    txtThreshold.Text = alertMetricsAlertTemplate.Criterias[0].Threshold.ToString(CultureInfo.CurrentCulture);
                    ddlPeriod.SelectedValue = alertMetricsAlertTemplate.WindowSize;
                    ddlFrequency.SelectedValue = alertMetricsAlertTemplate.EvaluationFrequency;

                    ddlSeverityMetricsAlert.SelectedValue = alertMetricsAlertTemplate.Severity.ToString();

                    EnableMetricAlertFields(isJustUser);

                    break;

                case nsc.AlertType.LogAlert:
                    var alertLogAlertTemplate = ES.Services.MicrosoftOnline.GetAzureLogAlertActionTemplate(int.Parse(templateId));

                    // The saved search is identified by the hidden id and query text rather than
                    // by a selection in the saved search list.
                    BindSavedSearches();
                    hdSavedSearchId.Value = alertLogAlertTemplate.SavedSearchEntity.Id;
                    txtQuery.Text = alertLogAlertTemplate.SavedSearchEntity.Query;
                    ddlConditionAnalytics.SelectedValue = alertLogAlertTemplate.ThresholdOperator;
                    txtThresholdAnalytics.Text = alertLogAlertTemplate.ThresholdValue.ToString();
                    txtPeriod.Text = alertLogAlertTemplate.QueryTimeSpan.ToString();
                    txtFrequency.Text = alertLogAlertTemplate.Interval.ToString();
                    txtCustomEmailSubject.Text= alertLogAlertTemplate.CustomEmailSubject;
                    ddlSeverityLogAlert.SelectedValue = alertLogAlertTemplate.Severity;

                    fgSavedSearches.Visible = isJustUser;
                    EnableLogAlertFields(isJustUser);
                    break;
            }
            AlertTemplatePanel.Update();
        }

        /// <summary>
        /// Toggles all activity log condition controls together.
        /// </summary>
        private void EnableActivityLogAlertFields(bool enable)
        {
            ddlCategory.Enabled = ddlEventLevel.Enabled = ddlStatus.Enabled = txtEventInitiatedBy.Enabled =
                ddlOperationsList.Enabled = enable;
        }

        /// <summary>
        /// Toggles all metric condition controls together.
        /// </summary>
        private void EnableMetricAlertFields(bool enable)
        {
            ddlMetric.Enabled = ddlOperator.Enabled = ddlAggregationType.Enabled = txtThreshold.Enabled = ddlPeriod.Enabled = ddlFrequency.Enabled = ddlSeverityMetricsAlert.Enabled = enable;
        }

        /// <summary>
        /// Toggles all log alert condition controls together.
        /// </summary>
        private void EnableLogAlertFields(bool enable)
        {

            ddlSavedSearches.Enabled = txtQuery.Enabled = ddlConditionAnalytics.Enabled = txtThresholdAnalytics.Enabled = txtPeriod.Enabled = 
                txtFrequency.Enabled = txtCustomEmailSubject.Enabled= ddlSeverityLogAlert.Enabled = enable;
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Redirects to the URL carried in the command argument for "OpenUserO365"; other command
        /// names do nothing.
        /// </summary>
        protected void gvUsers_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "OpenUserO365")
            {
                Response.Redirect(e.CommandArgument.ToString());
            }
        }

        /// <summary>
        /// Checks the name is not empty, checks uniqueness only on create, replaces spaces with
        /// hyphens, then saves through the call that matches the rule type. Any exception,
        /// including number parsing failures, is shown in the inline error panel.
        /// </summary>
        protected void btnEditOk_OnClick(object sender, EventArgs e)
        {
            try
            {
                var templateId = int.Parse(hdTemplateId.Value);

                if (txtRuleName.Text.IsNullOrEmpty())
                {
                    ShowErrorMessage("'Alert Rule Name' is required parameter and should not be empty");
                    return;
                }

                if (templateId == 0)//create
                {
                    // Uniqueness is checked against the name as typed, before spaces are replaced.
                    var existingTemplate = ES.Services.MicrosoftOnline.GetAzureAlertTemplateByName(UserId, txtRuleName.Text);
                    if (existingTemplate != null)
                    {
                        ShowErrorMessage("template with Name '" + existingTemplate.Name + "' already exists on System or Customer level.");
                        return; 
                    }
                }

                // "cpu high alert" becomes "cpu-high-alert"; the textbox keeps the new form, so
                // the success message shows it too.
                txtRuleName.Text = txtRuleName.Text.Replace(" ", "-");

                if (ddlRuleType.SelectedValue == "0")//Activity Log Alert
                {
                    ES.Services.MicrosoftOnline.AddOrUpdateAzureActivityLogAlertTemplate(UserId, templateId,
                        chbEnableTemplate.Checked,
                        chbDisablingOnCustomerLevel.Checked,
                        ddlResourceTypeList.SelectedValue,
                        txtRuleName.Text, txtRuleDescription.Text.Trim(), txtEmails.Text,
                        ddlCategory.SelectedValue,
                        ddlOperationsList.SelectedValue,
                        ddlEventLevel.SelectedValue,
                        ddlStatus.SelectedValue,
                        txtEventInitiatedBy.Text);
                }
                else if (ddlRuleType.SelectedValue == "1")//Metrics Alert
                {
                    ES.Services.MicrosoftOnline.AddOrUpdateAzureMetricAlertTemplate(UserId, templateId,
                        chbEnableTemplate.Checked,
                        chbDisablingOnCustomerLevel.Checked,
                        ddlResourceTypeList.SelectedValue,
                        txtRuleName.Text, txtRuleDescription.Text.Trim(), txtEmails.Text,
                        int.Parse(ddlSeverityMetricsAlert.SelectedValue),
                        ddlFrequency.SelectedValue,
                        ddlPeriod.SelectedValue,
                        new[]
                        {
                            new nsc.MetricCriteriaObject
                            {
                                // The value "Microsoft.Compute/virtualMachines|Percentage CPU"
                                // gives name "Percentage CPU" and namespace
                                // "Microsoft.Compute/virtualMachines".
                                MetricName =
                                    ddlMetric.SelectedValue == null
                                        ? ""
                                        : ddlMetric.SelectedValue.Split('|')[1],
                                MetricNameSpace =
                                    ddlMetric.SelectedValue == null
                                        ? ""
                                        : ddlMetric.SelectedValue.Split('|')[0],
                                Operator = ddlOperator.SelectedValue,
                                Aggregation = ddlAggregationType.SelectedValue,
                                Threshold = decimal.Parse(txtThreshold.Text),
                                Id = 1
                            }
                        });
                }
                else if (ddlRuleType.SelectedValue == "2")//Log Alerts
                {
                    // A log alert needs a non-blank query; the check runs after the name checks
                    // but before any save.
                    if (txtQuery.Text.Trim().IsNullOrEmpty())
                    {
                        ShowErrorMessage("'Search query should not be empty");
                        return;
                    }

                    // Threshold, frequency and period must be whole numbers; a non-numeric entry
                    // throws and lands in the catch below. Frequency is passed before period.
                    ES.Services.MicrosoftOnline.AddOrUpdateAzureLogAlertActionTemplate(UserId, templateId,
                        chbEnableTemplate.Checked,
                        chbDisablingOnCustomerLevel.Checked,                        
                        txtRuleName.Text, txtRuleDescription.Text.Trim(), txtEmails.Text, txtQuery.Text.Trim(),
                        hdSavedSearchId.Value,
                        ddlConditionAnalytics.SelectedValue,
                        int.Parse(txtThresholdAnalytics.Text),
                        txtCustomEmailSubject.Text,
                        ddlSeverityLogAlert.SelectedValue,
                        int.Parse(txtFrequency.Text),
                        int.Parse(txtPeriod.Text)
                        );
                }
                // The resource key depends on whether the hidden template id was 0 (add) or an
                // existing id (update).
                messageBox.ShowSuccessMessage(templateId == 0 ? "AZURE_ALERT_TEMPLATE_ADD" : "AZURE_ALERT_TEMPLATE_UPDATE", txtRuleName.Text);
            }
            catch (Exception ex)
            {

                errorMessagePanel.Visible = true;
                // The server error text is reduced to its message before display.
                errorMessage.InnerText = Utils.ExtractMessageFromServerError(ex.Message);                
            }
        }

        /// <summary>
        /// Shows a plain message in the inline panel; Page_Load hides it again on the next
        /// postback.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            errorMessagePanel.Visible = true;
            errorMessage.InnerText = message;            
        }

        /// <summary>
        /// A non-empty dropdown value means an existing group; the empty-valued appended entry
        /// means the typed name is used. A location is passed only while the location dropdown is
        /// visible.
        /// </summary>
        protected void btCreateAlertRule_OnClick(object sender, EventArgs e)
        {
            var resourceGroup = string.IsNullOrEmpty(ddlResourceGroup.SelectedValue)
                ? txtResourceGroupName.Text
                : ddlResourceGroup.SelectedValue;
            var templateId = int.Parse(hdTemplateIdForCreate.Value);
            var templateName = hdTemplateName.Value;
            var locationForNewResourceGroup = ddlAzureLocation.Visible ? ddlAzureLocation.SelectedValue : "";
            CreateOrUpdateAlertRules(resourceGroup, locationForNewResourceGroup, templateId, templateName);
        }


        /// <summary>
        /// The appended entry is the only one with an empty value, so picking it shows the new
        /// group name and location fields.
        /// </summary>
        protected void dlResourceGroup_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            fgResourceGroupName.Visible = fgLocationName.Visible = ddlResourceGroup.SelectedValue == "";
            CreateAlertRulePanel.Update();
        }

        /// <summary>
        /// Clearing the cache makes Metrics fetch definitions for the newly chosen resource type.
        /// </summary>
        protected void ddlResourceType_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            _metrics = null;
            BindAlertTypeParameters();            

            AlertTemplatePanel.Update();
        }

        /// <summary>
        /// Activity log and metric alerts need a selected resource type before anything is bound;
        /// log alerts bind saved searches regardless.
        /// </summary>
        private void BindAlertTypeParameters()
        {
            if (ddlRuleType.SelectedValue == "0")
            {
                if (!string.IsNullOrEmpty(ddlResourceTypeList.SelectedValue))
                {
                    BindOperations(ddlResourceTypeList.SelectedValue);
                }
                return;
            }
            if (ddlRuleType.SelectedValue == "1")
            {
                if (!string.IsNullOrEmpty(ddlResourceTypeList.SelectedValue))
                {
                    BindMetrics();
                    BindMetricParameters();
                }
                return;
            }
            if (ddlRuleType.SelectedValue == "2")
            {
                BindSavedSearches();
                return;
            }
        }

        /// <summary>
        /// Fetched once per request from user, tenant and resource type, with tenant 0 when none is
        /// selected, then reused by BindMetrics and BindMetricParameters.
        /// </summary>
        private nsc.MetricDefinition[] Metrics
        {
            get
            {
                return _metrics ?? (_metrics = ES.Services.MicrosoftOnline.GetAzureMetricDefinitions(UserId,
                    int.Parse(string.IsNullOrEmpty(ddlTenants.SelectedValue)
                        ? "0"
                        : ddlTenants.SelectedValue), ddlResourceTypeList.SelectedValue));
            }
        }

        /// <summary>
        /// Item value joins namespace and metric name with "|" so both can be recovered on save;
        /// text is the localized name.
        /// </summary>
        private void BindMetrics()
        {
            ddlMetric.DataSource = Metrics.Select(
                m => new ListItem
                {
                    Value = m.NameSpace + "|" + m.Name.Value,
                    Text = m.Name.LocalizedValue
                });
            ddlMetric.DataBind();
        }

        /// <summary>
        /// Matches the metric by the name after "|"; a value without "|" matches nothing. Without a
        /// match the aggregation and period lists are emptied and the unit cleared. The threshold
        /// is always reset to "0".
        /// </summary>
        private void BindMetricParameters()
        {
            var selectedMetric = Metrics.FirstOrDefault(m => m.Name.Value == ddlMetric.SelectedValue.Split('|').ElementAtOrDefault(1));

            ddlAggregationType.DataSource = selectedMetric?.SupportedAggregationTypes.Select(a => new ListItem { Value = a, Text = a }) ?? new List<ListItem>();
            ddlAggregationType.DataBind();
            ddlAggregationType.SelectedValue = selectedMetric?.PrimaryAggregationType;
            lblUnit.Text = selectedMetric?.Unit;

            ddlPeriod.DataSource = selectedMetric?.MetricAvailabilities.Select(p => new ListItem
            {
                Value = p.TimeGrain,
                Text = PeriodFormatToString(p.TimeGrain)
            }) ?? new List<ListItem>();
            ddlPeriod.DataBind();
            txtThreshold.Text = "0";
        }

        /// <summary>
        /// Reads an ISO 8601 duration. "PT5M" gives "Over the last 5 minutes (PT5M)", "PT1H" gives
        /// "Over the last hour (PT1H)", "PT6H" gives "Over the last 6 hours (PT6H)", "P1D" gives
        /// "Over the last day (P1D)", and "P7D" gives "Over the last 7 days (P7D)". A malformed
        /// string makes XmlConvert throw.
        /// </summary>
        private static string PeriodFormatToString(string timeGrain)
        {
            var timespan = XmlConvert.ToTimeSpan(timeGrain);
            return (timespan.TotalHours < 1
                ? string.Format("Over the last {0} minutes", timespan.Minutes)
                : (timespan.Hours == 1 && timespan.Days == 0
                    ? "Over the last hour"
                    : (timespan.Hours <= 24 && timespan.Days == 0
                        ? string.Format("Over the last {0} hours", timespan.Hours)
                        : (timespan.Days == 1
                            ? "Over the last day"
                            : string.Format("Over the last {0} days", timespan.Days))))) + " (" +timeGrain +")";
        }

        /// <summary>
        /// An "All operations" entry with an empty name is put first, so it is the default
        /// selection.
        /// </summary>
        private void BindOperations(string resourceType)
        {
            var operations = ES.Services.MicrosoftOnline.GetAzureActivityLogOperations(UserId, resourceType).ToList();
            operations.Insert(0, new nsc.ActivityLogOperation { Name = "", Description = "All operations" });

            ddlOperationsList.DataSource = operations.Select(o =>
                 new ListItem(o.Description, o.Name)
                 );
            ddlOperationsList.DataBind();
        }

        private void BindSavedSearches()
        {
            var savedSearches = ES.Services.MicrosoftOnline.GetAzureSavedSearches(UserId).ToList();
            
            // Item value is the query text itself, which ddlSavedSearches_OnSelectedIndexChanged
            // copies into the query box.
            ddlSavedSearches.DataSource = savedSearches.Select(o => new ListItem(o.Properties.DisplayName, o.Properties.Query));
            ddlSavedSearches.DataBind();            
        }

        /// <summary>
        /// Resource types depend on the tenant, and operations depend on resource type, so both are
        /// refreshed.
        /// </summary>
        protected void ddlTenants_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindResourceTypes();
            ddlOperationsList.Items.Clear();
            AlertTemplatePanel.Update();
        }

        private void BindResourceTypes()
        {
            ddlResourceTypeList.Items.Clear();

            // The tenant value is the numeric id taken from the "id|name" strings in BindTenants.
            var types = ES.Services.MicrosoftOnline.GetAllAzureResourcesTypesOfTenants(UserId, int.Parse(ddlTenants.SelectedValue));
            foreach (var type in types)
            {
                ddlResourceTypeList.Items.Add(new ListItem(type, type));
            }
        }

        /// <summary>
        /// Keeps typed values while switching panels, then binds lists for the new type.
        /// </summary>
        protected void ddlRuleType_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            ResetTemplateForm(false);

            BindAlertTypeParameters();
            AlertTemplatePanel.Update();
        }

        /// <summary>
        /// Refreshes aggregation, periods and unit for the new metric and resets the threshold to
        /// 0.
        /// </summary>
        protected void ddlMetric_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindMetricParameters();
            AlertTemplatePanel.Update();
        }

        /// <summary>
        /// Copies the saved search's query into the query box and its display name into the
        /// description.
        /// </summary>
        protected void ddlSavedSearches_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            txtQuery.Text = ddlSavedSearches.SelectedValue;
            txtRuleDescription.Text = ddlSavedSearches.SelectedItem.Text.Trim();
            AlertTemplatePanel.Update();
        }
    }
}
