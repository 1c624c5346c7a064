using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Nager.PublicSuffix;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.DnsServers;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ExternalDnsAndGuardedActionsTests
    {
        // The shipped Public Suffix List, read as the service builds its parser: a name under a multi-label suffix
        // keeps one label above it, and a suffix itself has no registrable domain.
        [Fact]
        public void ShippedPublicSuffixListFindsTheRegistrableDomain()
        {
            PublicSuffixListContent list = PublicSuffixRules.Parse(PublicSuffixRules.ReadEmbeddedList());
            DomainParser parser = PublicSuffixRules.BuildParser(PublicSuffixRules.EffectiveRules(list, false, Array.Empty<TldRule>()));

            Assert.True(list.IcannRuleCount > PublicSuffixRules.MinimumRuleCount / 2);
            Assert.Equal("example.co.uk", parser.Parse("mail.example.co.uk").RegistrableDomain);
            Assert.Equal("example.com", parser.Parse("www.shop.example.com").RegistrableDomain);
            Assert.Throws<ParseException>(() => parser.Parse("co.uk"));
        }

        // The operator's additions: a plausible rule is kept, a line that is no rule is reported with its line number.
        [Fact]
        public void LocalAdditionsKeepRulesAndReportBadLines()
        {
            IReadOnlyList<TldRule> rules = PublicSuffixRules.ParseLocalAdditions("// ours\nclients.example\nbad..rule here\n", out List<string> errors);

            Assert.Single(rules);
            Assert.Equal("Line 3: 'bad..rule' is not a public suffix rule (use e.g. example.co, *.example.co or !www.example.co).", Assert.Single(errors));
            Assert.Equal("acme.clients.example", PublicSuffixRules.BuildParser(rules).Parse("www.acme.clients.example").RegistrableDomain);
        }

        // Resolvers: private addresses and the platform's own DNS servers are dropped with a reason, a bad timeout falls
        // back to the default, zero retries is kept.
        [Fact]
        public void ExternalDnsSettingsDropPrivateAndOwnResolvers()
        {
            ExternalDnsSettings settings = ExternalDnsSettings.From("8.8.8.8; 10.0.0.1, 1.1.1.1:5353 dns.example", "499", "0",
                new HashSet<string> { "1.1.1.1" });

            Assert.Equal(new[] { "8.8.8.8" }, settings.Resolvers.Select(r => r.ToString()));
            Assert.Equal(3, settings.Rejected.Count);
            Assert.Contains(settings.Rejected, r => r.Contains("10.0.0.1") && r.Contains("not a public address"));
            Assert.Contains(settings.Rejected, r => r.Contains("1.1.1.1:5353") && r.Contains("own DNS servers"));
            Assert.Equal(Base.Users.UserSettings.DomainPolicy_ExternalDnsTimeoutMsDefaultValue, settings.TimeoutMs);
            Assert.Equal(0, settings.Retries);
        }

        // DMARC: a DKIM signature of a subdomain aligns under relaxed alignment and passes; with only a failing SPF of
        // another domain the p=reject policy asks for rejection.
        [Fact]
        public void DmarcPassesOnRelaxedDkimAndRejectsOtherwise()
        {
            var dmarc = new DmarcEvaluation { Record = "v=DMARC1; p=reject", FoundAt = "_dmarc.example.com", Policy = "reject" };
            Func<string, (string, bool)> organizational = d => (DomainMailAuthService.OrganisationalDomain(d), true);

            DmarcAlignmentResult pass = DmarcAlignmentChecker.Evaluate(dmarc, "Ann <ann@example.com>", "bounce@mailer.net", "mail.example.com", "pass", "PASS", organizational);
            DmarcAlignmentResult fail = DmarcAlignmentChecker.Evaluate(dmarc, "ann@example.com", "bounce@mailer.net", null, "pass", null, organizational);

            Assert.True(pass.DkimAligned);
            Assert.False(pass.SpfAligned);
            Assert.True(pass.DmarcPass);
            Assert.False(fail.DmarcPass);
            Assert.Equal("reject", fail.Disposition);
        }

        // Domain age against the newly-registered threshold: strictly younger is new, a date in the future counts as
        // zero days, and no registration date leaves both unknown.
        [Fact]
        public void RegistrationAgeIsJudgedAgainstTheThreshold()
        {
            DateTime now = new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc);
            DomainRegistrationResult Age(DateTime? created) =>
                DomainRegistrationService.Finish(new DomainRegistrationResult { CreatedDate = created }, 30, now);

            Assert.True(Age(now.AddDays(-29.9)).IsNewlyRegistered);
            Assert.Equal(30, Age(now.AddDays(-30)).AgeDays);
            Assert.False(Age(now.AddDays(-30)).IsNewlyRegistered);
            Assert.Equal(0, Age(now.AddDays(2)).AgeDays);
            Assert.Null(Age(null).IsNewlyRegistered);
            Assert.Null(Age(null).AgeDays);
        }

        // Retention of approval requests: a resolved request past the window goes, a pending one only once its TTL has
        // also run out, and nothing younger than the window goes.
        [Fact]
        public void ApprovalRetentionWaitsForWindowAndTtl()
        {
            DateTime now = new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc);
            Func<EmailActionApprovalRequestEntity, bool> due = GuardedActionRetention.ApprovalsDue(now, new GuardedActionRetentionOptions(30, 90, 500)).Compile();
            EmailActionApprovalRequestEntity Row(int ageDays, byte status, int ttlDaysLeft) =>
                new EmailActionApprovalRequestEntity { CreatedDateUtc = now.AddDays(-ageDays), Status = status, ExpiresAtUtc = now.AddDays(ttlDaysLeft) };

            Assert.True(due(Row(31, 3, 5)));
            Assert.False(due(Row(31, 1, 5)));
            Assert.True(due(Row(31, 1, -1)));
            Assert.False(due(Row(29, 3, -1)));
        }

        // The caller an execution row and an approval request are bound to carries the signed-in user's name, as
        // does a copy of the principal.
        [Fact]
        public void TheCallerCarriesTheSignedInUsersName()
        {
            var security = new SecurityContext(new HttpContextAccessor(), null, null, null, null, null);
            security.Initialize(userId: SecurityContext.AdminId);

            var caller = new SecurityContextGuardedActionIdentity(security, new HttpContextAccessor()).GetCaller();

            Assert.Equal(SecurityContext.AdminId.ToString(), caller.Name);
            Assert.Equal(caller.Name, security.User.DeepClone().Identity.Name);
        }
    }
}
