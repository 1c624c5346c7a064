/*
 * Runs Exchange Online PowerShell cmdlets for mail contacts and retention policy tags, as part of
 * an abstract partial class. Most methods get a runspace executor from the supplied credentials,
 * build a command or script with fluent parameter calls, and execute it, mapping output onto typed
 * models where something is read back. The contact mail-flow methods instead resolve the
 * credentials through GetExchangeOnlineCredentials and hand off to the shared recipient mail-flow
 * helpers. Retention tag create and update treat an age limit of -1 as a disabled tag and report
 * through a result object that starts out successful.
 */
namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    using System.Collections.Generic;
    using System.Linq;

    using TalleRex.Providers.Common;
    using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.Contacts;
    using TalleRex.Providers.ExchangeOnlineServices.Enums;
    using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
    using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;

    public abstract partial class ExchangeOnline
    {

        public bool ContactExistWithEmail(ExchangeOnlineCredentials credentials, string email)
        {
            var executor = this.GetRunspaceExecutor(credentials);
            var safeEmail = email?.Replace("'", "''");
            // The doubled braces in the interpolated string produce literal braces around the
            // filter expression. The Manager property is also requested through an account
            // includer that shares this executor, even though only the existence of a match is
            // checked below.
            var builder = new EoRunspaceScript<ExchangeOnlineContact>("Get-MailContact")
                          .AddParameter("Filter", $"{{ExternalEmailAddress -eq '{safeEmail}'}}")
                          .IncludeProperty(
                              x => x.Manager,
                              new ExchangeOnlineAccountIncluder(executor));

            // FirstOrDefault yields null when no contact matches, so the method returns false
            // rather than throwing.
            var result = executor.Execute(builder).FirstOrDefault();

            return result != null;
        }

        public void SetContact(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContact contact)
        {
            var executor = this.GetRunspaceExecutor(credentials);

            // Contact settings are split across two cmdlets on the same identity: the
            // mail-specific flags go to Set-MailContact here, and the address-book properties go
            // to Set-Contact below.
            var updateBuilder = new EoRunspaceCommand<ExchangeOnlineContact>("Set-MailContact")
                         .AddIdentity(identity)
                         .AddParameter(x => x.HiddenFromAddressLists, contact.HiddenFromAddressLists)
                         .AddParameter(x => x.UseMapiRichTextFormat, contact.UseMapiRichTextFormat);

            executor.Execute(updateBuilder);

            // An empty CountryOrRegion is sent as null rather than as an empty string. The manager
            // is passed by its Id, or as null when the contact has no manager.
            var builder = new EoRunspaceCommand<ExchangeOnlineContact>("Set-Contact")
                .AddIdentity(identity)
                .AddParameter(x => x.FirstName, contact.FirstName)
                .AddParameter(x => x.Initials, contact.Initials)
                .AddParameter(x => x.LastName, contact.LastName)
                .AddParameter(x => x.StreetAddress, contact.StreetAddress)
                .AddParameter(x => x.City, contact.City)
                .AddParameter(x => x.StateOrProvince, contact.StateOrProvince)
                .AddParameter(x => x.PostalCode, contact.PostalCode)
                .AddParameter(x => x.CountryOrRegion, string.IsNullOrEmpty(contact.CountryOrRegion) ? null : contact.CountryOrRegion)
                .AddParameter(x => x.Title, contact.Title)
                .AddParameter(x => x.Company, contact.Company)
                .AddParameter(x => x.Department, contact.Department)
                .AddParameter(x => x.Office, contact.Office)
                .AddParameter(x => x.Phone, contact.Phone)
                .AddParameter(x => x.Fax, contact.Fax)
                .AddParameter(x => x.HomePhone, contact.HomePhone)
                .AddParameter(x => x.MobilePhone, contact.MobilePhone)
                .AddParameter(x => x.Pager, contact.Pager)
                .AddParameter(x => x.WebPage, contact.WebPage)
                .AddParameter(x => x.Notes, contact.Notes)
                .AddParameter(x => x.Manager, contact.Manager?.Id);

            executor.Execute(builder);
        }

        public ExchangeOnlineContactMailFlow GetContactMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            // The credentials are replaced with the resolved ones before delegating, and the
            // MailContact recipient type tells the shared helper which kind of recipient the
            // identity refers to.
            credentials = this.GetExchangeOnlineCredentials(credentials);
            return this.GetRecipientMailFlow<ExchangeOnlineContactMailFlow>(credentials, identity, ExchangeOnlineRecipientType.MailContact);
        }

        public void SetContactMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContactMailFlow contactFlow)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);
            this.SetRecipientMailFlow(credentials, identity, ExchangeOnlineRecipientType.MailContact, contactFlow);
        }        

        public List<ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTags(ExchangeOnlineCredentials credentials)
        {
            
            var executor = this.GetRunspaceExecutor(credentials);
            // With no parameters, the command returns every tag, and the generic Execute maps each
            // output object onto a tag model.
            var builder = new EoRunspaceCommand("Get-RetentionPolicyTag");

            return executor.Execute<ExchangeOnlineRetentionPolicyTag>(builder).ToList();
        }

        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity)
        {

            var executor = this.GetRunspaceExecutor(credentials);

            var builder = new EoRunspaceCommand("Get-RetentionPolicyTag")
                .AddIdentity(identity);

            // First throws when the identity matches no tag, instead of returning null.
            return executor.Execute<ExchangeOnlineRetentionPolicyTag>(builder).First();
        }

        public ResultObject CreateRetentionPolicyTag(
            ExchangeOnlineCredentials credentials,
            ExchangeOnlineRetentionPolicyTag tag)
        {
            var executor = this.GetRunspaceExecutor(credentials);
            // The result is created as successful and passed to the executor together with the
            // command, then returned as is.
            Base.ResultObjects.ResultObject result = new Base.ResultObjects.ResultObject() { IsSuccess = true };

            // An age limit of -1 marks a tag without retention. It is sent as 1 with
            // RetentionEnabled false, so -1 gives age 1 and disabled, while 30 gives age 30 and
            // enabled.
            int ageLimitForRetention = tag.AgeLimitForRetention == -1 ? 1 : tag.AgeLimitForRetention;

            // Type and RetentionAction are sent as enum member names through Enum.GetName. A value
            // that is not a defined member gives null.
            var builder = new EoRunspaceCommand<ExchangeOnlineRetentionPolicyTag>("New-RetentionPolicyTag")
                .AddParameter(x => x.Name, tag.Name)
                .AddParameter(x => x.Type, System.Enum.GetName(typeof(HostedSolution.ExchangeRetentionPolicyTagType), tag.Type))
                .AddParameter(x => x.AgeLimitForRetention, ageLimitForRetention)
                .AddParameter(x => x.RetentionAction, System.Enum.GetName(typeof(HostedSolution.ExchangeRetentionPolicyTagAction), tag.RetentionAction))
                .AddParameter(x => x.RetentionEnabled, tag.AgeLimitForRetention != -1);

            executor.Execute(builder, result);

            return result;
        }

        public ResultObject UpdateRetentionPolicyTag(
          ExchangeOnlineCredentials credentials,
          ExchangeOnlineRetentionPolicyTag tag)
        {
            var executor = this.GetRunspaceExecutor(credentials);

            Base.ResultObjects.ResultObject result = new Base.ResultObjects.ResultObject() { IsSuccess = true };

            int ageLimitForRetention = tag.AgeLimitForRetention == -1 ? 1 : tag.AgeLimitForRetention;

            // The tag is located by tag.Id, and Type is not sent, so an update leaves the tag's
            // type unchanged.
            var builder = new EoRunspaceCommand<ExchangeOnlineRetentionPolicyTag>("Set-RetentionPolicyTag")
                .AddIdentity(tag.Id)
                .AddParameter(x => x.Name, tag.Name)
                .AddParameter(x => x.AgeLimitForRetention, ageLimitForRetention)
                .AddParameter(x => x.RetentionAction, System.Enum.GetName(typeof(HostedSolution.ExchangeRetentionPolicyTagAction), tag.RetentionAction))
                .AddParameter(x => x.RetentionEnabled, tag.AgeLimitForRetention != -1);

            executor.Execute(builder, result);

            return result;
        }

        public void RemoveRetentionPolicyTag(
          ExchangeOnlineCredentials credentials,
          string identity)
        {
            var executor = this.GetRunspaceExecutor(credentials);

            // AddConfirm is appended after the identity on the remove command.
            var builder = new EoRunspaceCommand("Remove-RetentionPolicyTag")
                .AddIdentity(identity).AddConfirm();

            // Unlike create and update, removal returns nothing and passes no result object to the
            // executor.
            executor.Execute(builder);
        }
    }
}
