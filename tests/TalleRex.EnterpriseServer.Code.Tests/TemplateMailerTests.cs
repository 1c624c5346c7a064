using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The bulk approval mails' mailer (CheckInApprovalService.BulkAndOvertimeMails): the stored template rendered from the param sets.
    public class TemplateMailerTests
    {
        [Fact]
        public void SendTo_renders_the_entries_the_sender_and_the_recipient_and_mails_each_recipient_its_own_values()
        {
            var mailHelper = global::System.Reflection.DispatchProxy.Create<IMailHelper, SchedulerTasks2Tests.Answering>();
            var calls = (SchedulerTasks2Tests.Answering)(object)mailHelper;
            var template = new MailTemplateItem
            {
                From = "hr@x.test", CC = "cc@x.test", Priority = MailPriority.High,
                Subject = "Requests <ad:if test=\"#IsApproved#\">approved<ad:else>rejected</ad:if> by #AuthorizerUser.FullName#",
                HtmlBody = "Hello #User.FirstName#: <ad:foreach collection=\"#ApprovedEntries#\" var=\"entry\" index=\"i\">[#entry.Username# #entry.NewTotalHours#]</ad:foreach> #RequestOwner_LastName#"
            };
            var mailer = template.CreateMailer(new ParamSet(new UsersDecryptedEntity { FullName = "Ann Boss" }), mailHelper);

            foreach (var recipient in new[] { "a@x.test", "b@x.test" })
            {
                mailer.AroundRenderParamSets(p =>
                {
                    p.Add("RequestOwner_LastName", [new RenderParam("O'Neil & Co", MustEncodeValue: true)]);
                    p.Add("ApprovedEntries", [new RenderParam(new List<DailyChangeRequestEntry> { new() { Username = "joe", NewTotalHours = "8.00" }, new() { Username = "kim", NewTotalHours = "7.50" } })]);
                    p.Add("IsApproved", [new RenderParam(true)]);
                    p.Add("AuthorizerUser.FullName", [new RenderParam(((UsersDecryptedEntity)p.Sender).FullName)]);
                }).SendTo(recipient, "Rita " + recipient[0], "en");
            }

            Assert.Equal(2, calls.Calls.Count);
            var args = calls.Calls[1].Args;
            Assert.Equal(new object[] { "hr@x.test", "b@x.test", "cc@x.test", "Requests approved by Ann Boss" }, args.Take(4));
            Assert.Equal("Hello Rita b: [joe 8.00][kim 7.50] O&#39;Neil &amp; Co", args[4]);
            Assert.Equal(MailPriority.High, args[6]);
            Assert.Equal(true, args[7]);
        }

        [Fact]
        public void GetTemplateHashtable_gives_an_empty_lookup_for_a_letter_without_spaces()
        {
            var letter = new Base.MailTemplate.Models.AccountSummaryLetter { Spaces = null };

            var table = MailTemplate.Extensions.StatementModelExtension.GetTemplateHashtable(letter, null, null);

            Assert.Empty((global::System.Collections.Hashtable)table["Plans"]);
        }
    }
}
