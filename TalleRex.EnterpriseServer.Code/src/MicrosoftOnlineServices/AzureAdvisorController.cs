/*
 * Collects Azure Advisor recommendations for organizations in the current task's package and mails
 * them as an Excel attachment. GetAdvisorRecommendationsReportData walks organizations that have
 * an Office 365 tenant with an Azure subscription. It keeps those with an active Azure plan
 * subscription that are in admin mode or have opted in, and gathers (recommendations,
 * organization) pairs. SendAdvisorRecommendationsMessages renders the letter template once for the
 * task's effective user. It then sends one workbook for all organizations to the admin address,
 * and one per opted-in organization to that organization's own report address. The caller passes
 * the first method's output into the second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public class AzureAdvisorController : IAzureAdvisorController
    {
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly IAzureSubscriptionsController _azureSubscriptionsController;

        public AzureAdvisorController(Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, ITaskManager taskManager, Defer<IUserController> userController, Defer<IOrganizationController> organizationController, Defer<IPackageController> packageController, Defer<IMailHelper> mailHelper, IAzureSubscriptionsController azureSubscriptionsController)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _azureSubscriptionsController = azureSubscriptionsController;
        }

        /// <summary>
        /// Returns one pair per organization that passed the plan and opt-in checks, in the order
        /// the organizations were processed; an organization whose recommendation list came back
        /// empty is still included.
        /// </summary>
        public (Recommendation[], Organization)[] GetAdvisorRecommendationsReportData(bool adminModeOn)
        {
            var result = new List<(Recommendation[], Organization)>();

            // The delegate runs once per organization and appends to the captured result list
            // through GetAdvisorRecommendationsForOrganization.
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365OrgsWithAzureSubscription(_taskManager.TopTask.PackageId, delegate(Organization org, int _, OrganizationO365Settings settings, Core.Server.Client.MicrosoftOnlineServicesProxy mos)
            {
                try
                {
                    // This wrapper covers the whole per-organization step, including the plan
                    // lookup, while the inner call below wraps only the recommendations request
                    // with its own message text.
                    TalleRex.Base.Common.Utils.RepeatingRunAttempts(5, 30000, new[] { "The gateway did not receive a response from 'Microsoft.Advisor'" }, () => GetAdvisorRecommendationsForOrganization(adminModeOn, settings, org, mos, result));
                }
                catch (BusinessErrorException e)
                {
                    // A BusinessErrorException only logs a warning so the remaining organizations
                    // are still processed; any other exception type leaves this method.
                    _taskManager.WriteWarning("GetAdvisorRecommendations for '" + org.Name + "' failed. " + e.Message);
                }
            });

            return result.ToArray();
        }

        private void GetAdvisorRecommendationsForOrganization(bool adminModeOn, OrganizationO365Settings settings, Organization org, Core.Server.Client.MicrosoftOnlineServicesProxy mos, List<(Recommendation[], Organization)> result)
        {
            // Both values are null when the settings lack them; subscriptionId is only used after
            // the null check on OrganizationAzureSettings below.
            string tenantId = settings.TenantId?.ToString("D", CultureInfo.InvariantCulture);
            string subscriptionId = settings.OrganizationAzureSettings?.FirstSubscriptionId;

            // Admin mode collects every organization, even one that has not opted in. An
            // organization with no OrganizationAzureSettings has no plan to look up and is skipped.
            if (settings.OrganizationAzureSettings != null && (adminModeOn || settings.OrganizationAzureSettings.IsSendAzureAdvisorReportToCustomer))
            {
                // Only the first subscription returned for the organization's Azure plan is
                // considered, so a second, active one is ignored.
                PartnerSubscription microsoftSubscription = _azureSubscriptionsController.GetCustomerAzurePlanSubscriptionsById(org.Id, settings.OrganizationAzureSettings.AzurePlanId)
                    .FirstOrDefault();

                if (microsoftSubscription != null && microsoftSubscription.Status == SubscriptionStatus.Active)
                {
                    // Starts empty so the pair added below always has a non-null array.
                    Recommendation[] recommendations = Array.Empty<Recommendation>();
                    TalleRex.Base.Common.Utils.RepeatingRunAttempts(5, 30000, new[] { "The gateway did not receive a response" },
                        () => recommendations = mos.GetAdvisorRecommendations(tenantId, subscriptionId));
                    // The organization is added even with zero recommendations, which later yields
                    // a header row with no data rows beneath it.
                    result.Add((recommendations, org));

                    _taskManager.Write("GetAdvisorRecommendations for '" + org.Name + "' completed");
                }
                else
                {
                    _taskManager.WriteWarning("GetAdvisorRecommendations for '" + org.Name + "'. Active subscription not found");
                }
            }
        }

        public void SendAdvisorRecommendationsMessages(IEnumerable<(Recommendation[], Organization)> reportData, string adminMailTo, bool isAdminModeOn, bool isCustomerModeOn)
        {
            // The sender, the template and the HTML or text choice all come from the task's
            // effective user, not from any organization.
            int effectiveUserId = _taskManager.TopTask.EffectiveUserId;

            UserInfoInternal user = _userController.Value.GetUser(effectiveUserId);
            var mailTemplate = _userController.Value.GetMailTemplate(effectiveUserId, "AzureAdvisorRecommendationsLetter");

            string subject = mailTemplate.Subject;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            // The info-message list is empty, so only the user and organization tokens from
            // GetTemplateHashtable fill the template.
            var tokens = new InfoMessagesLetter
            {
                User = user,
                InfoMessages = new List<string>()
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // The body is evaluated once and reused unchanged for the admin message and every
            // customer message; only the subject differs.
            body = _packageController.Value.EvaluateTemplate(body, tokens);

            // Materialized once because it is enumerated in the admin send and again in the
            // customer loop.
            var groupedData = reportData as (Recommendation[], Organization)[] ?? reportData.ToArray();
            if (isAdminModeOn)
            {
                // With the suffix "admin", the attachment is named
                // AzureAdvisorRecommendations_admin.xlsx.
                SendMessage(groupedData, adminMailTo, subject + " - ServerAdmin Level", body, isHtml, mailTemplate, "admin");
            }

            if (isCustomerModeOn)
            {
                foreach (var orgData in groupedData)
                {
                    // Settings are read again here because admin mode can include organizations
                    // that did not opt in; this check keeps those out of the customer sends.
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(orgData.Item2.Id);
                    if (settings.OrganizationAzureSettings.IsSendAzureAdvisorReportToCustomer)
                    {
                        string customerAdvisorReportEmail = settings.OrganizationAzureSettings.AdvisorReportEmail;
                        // Each customer receives a workbook holding only its own organization,
                        // named with its OrganizationId.
                        SendMessage(new[] {orgData}, customerAdvisorReportEmail,
                            subject + " - Organization Level '" + orgData.Item2.Name + "'", body, isHtml, mailTemplate, orgData.Item2.OrganizationId);
                    }
                }
            }
        }

        /// <summary>
        /// adminMailTo is whatever address the caller passes, a customer report address included.
        /// </summary>
        private void SendMessage(IEnumerable<(Recommendation[], Organization)> reportData, string adminMailTo, string subject, string body, bool isHtml, MailTemplateItem mailTemplate, string fileNameSuffix)
        {
            // The workbook has a single sheet named Report whose columns come from
            // GenerateRecommendationsExcelReportData.
            var excelReportGenerator = new ExcelReportGenerator(new[] 
            {
                new ExcelSheetReportData
                {
                    Name = "Report",
                    Columns = GenerateRecommendationsExcelReportData(reportData)
                }
            });

            using MemoryStream stream = excelReportGenerator.Generate();
            // The stream is disposed when this method returns, so the attachment built on it is
            // usable only within this call.
            Attachment[] attachments = PrepareAttachments(stream, fileNameSuffix);

            // Logs sender, recipient and subject on the task before sending.
            _taskManager.WriteParameter("from", mailTemplate.From);
            _taskManager.WriteParameter("to", adminMailTo);
            _taskManager.WriteParameter("subject", subject);

            // CC, priority and the AIP label come from the template; the CSS settings come from
            // the effective user.
            _mailHelper.Value.SendMessage(mailTemplate.From, adminMailTo, mailTemplate.CC, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(_taskManager.TopTask.EffectiveUserId), mailTemplate.Priority, isHtml, attachments: attachments, aipProtect: mailTemplate.AipLabelId);
        }

        private static Attachment[] PrepareAttachments(Stream stream, string fileNameSuffix)
        {
            // The MIME type given is the Office Open XML spreadsheet type matching the .xlsx
            // extension.
            return new[]
            {  
                new Attachment(stream, $"AzureAdvisorRecommendations_{fileNameSuffix}.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            };
        }

        /// <summary>
        /// Builds parallel column lists that share the same row positions, so every row must add
        /// exactly one value to each of the six columns.
        /// </summary>
        private static IEnumerable<ExcelSheetColumn> GenerateRecommendationsExcelReportData(
            IEnumerable<(Recommendation[], Organization)> reportData)
        {
            var impactColumn = new ExcelSheetColumn { Name = "Impact", Width = 30, Values = new List<string>() };
            var descriptionColumn = new ExcelSheetColumn { Name = "Description", Width = 80, Values = new List<string>() };
            var categoriesColumn = new ExcelSheetColumn { Name = "Category", Width = 30, Values = new List<string>() };
            var potentialBenefitsColumn = new ExcelSheetColumn { Name = "Potential benefits", Width = 80, Values = new List<string>() };
            var impactedResourceColumn = new ExcelSheetColumn { Name = "Impacted resource", Width = 60, Values = new List<string>() };
            var lastUpdatedColumn = new ExcelSheetColumn { Name = "Last updated", Width = 20, Values = new List<string>() };

            foreach ((Recommendation[] recommendations, Organization org) in reportData)
            {
                // Each organization starts with a header row: a bold "Organization: name" in the
                // Impact column and empty strings elsewhere, keeping the columns the same length.
                impactColumn.Values.Add(ExcelReportGenerator.Bold + "Organization: " + org.Name);
                descriptionColumn.Values.Add(string.Empty);
                categoriesColumn.Values.Add(string.Empty);
                potentialBenefitsColumn.Values.Add(string.Empty);
                impactedResourceColumn.Values.Add(string.Empty);
                lastUpdatedColumn.Values.Add(string.Empty);

                foreach (Recommendation advisorRecommendation in recommendations)
                {
                    impactColumn.Values.Add(advisorRecommendation.Impact);
                    // A recommendation without a short description writes null into this cell.
                    descriptionColumn.Values.Add(advisorRecommendation.ShortDescription?.Problem);
                    categoriesColumn.Values.Add(advisorRecommendation.Category);
                    potentialBenefitsColumn.Values.Add(advisorRecommendation.PotentialBenefits);
                    impactedResourceColumn.Values.Add(advisorRecommendation.ResourceName);
                    // Converted to the server's local time and formatted with the current culture
                    // through interpolation.
                    lastUpdatedColumn.Values.Add($"{advisorRecommendation.LastUpdated.ToLocalTime()}");
                }
            }

            // The order of this list is the left-to-right column order of the sheet. For example,
            // two organizations with 3 and 0 recommendations give each column 1 + 3 + 1 + 0 = 5
            // rows.
            return new List<ExcelSheetColumn>
            {
                impactColumn,
                descriptionColumn,
                categoriesColumn,
                potentialBenefitsColumn,
                impactedResourceColumn,
                lastUpdatedColumn
            };
        }
    }
}
