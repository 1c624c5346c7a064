namespace TalleRex.EnterpriseServer.Base.MailTemplate
{
    /// <summary>
    /// Mail template names under the names the scheduler tasks give them; each is the name
    /// MailTemplates holds for that letter.
    /// </summary>
    public static class MailTemplateTypes
    {
        public const string AssignOffice365License = MailTemplates.ASSIGN_OFFICE365_LICENSE_LETTER;

        public const string AzureAggregatedConsumptionReportLetter = MailTemplates.AZURE_AGGREGATED_CONSUMPTION_REPORT_LETTER;
    }
}
