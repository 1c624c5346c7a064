using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The daily approval result letter to the requester fills every value its stored template
    // (TalleRex.EnterpriseServer.DataBase's DailyChangeRequestApprovalEmailForUser) reads; the service level licence offers live in Migration4496's table.
    public class ApprovalResultLetterTests
    {
        private static string Root()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "TalleRex.slnx"))) root = Path.GetDirectoryName(root);
            return root;
        }

        [Fact]
        public void The_result_letter_holds_the_requests_date_hours_check_ins_and_who_decided()
        {
            var account = new ExchangeAccountsEntity { DisplayName = "Ann Lee", PrimaryEmailAddress = "ann@acme.test" };
            var entry = new TimeEntriesEntity { Account = account, EndDate = new DateTimeOffset(2025, 3, 4, 17, 30, 0, TimeSpan.Zero) };
            TimeEntryPointsEntity Point(int type, int hour) => new TimeEntryPointsEntity { Type = type, TimeEntry = entry, Comment = "visit", Date = new DateTimeOffset(2025, 3, 4, hour, 0, 0, TimeSpan.Zero) };
            var children = new List<CheckInApprovalRequestsEntity> { new() { TimeEntryPoint = Point(0, 9) }, new() { TimeEntryPoint = Point(1, 17) } };
            var head = new CheckInApprovalRequestsEntity { Id = 40, Status = "Approved", CreatedAt = new DateTime(2025, 3, 5) };

            var letter = CheckInApprovalService.ApprovalResultLetter(head, children, (7.5, 8), "Bob Boss", "https://panel.test", null);

            var r = letter.RequestUser;
            Assert.Equal(("Ann Lee", "ann@acme.test", "3/05/2025", "7.5", "8", "https://panel.test/checkin/current?id=40"),
                (r.FullName, r.Email, r.DateForApproval, r.OriginalTotalHours, r.NewTotalHours, r.LinkToApproveTime));
            Assert.Equal(("Bob Boss", true), (letter.AuthorizerUser.FullName, letter.IsApproved));
            Assert.Equal("visit", Assert.Single(letter.DayEntry.CheckIns).Comment);
            Assert.Null(CheckInApprovalService.ApprovalResultLetter(head, new List<CheckInApprovalRequestsEntity>(), (null, null), "Bob Boss", "", null));

            // Every #RequestUser.x#, #AuthorizerUser.x# and #entry.x# the stored template reads is a member the letter fills.
            var template = File.ReadAllText(Path.Combine(Root(), "TalleRex.EnterpriseServer.DataBase/src/DataBase/Migrations/Migration4632.cs"));
            var read = Regex.Matches(template, @"#(RequestUser|AuthorizerUser|entry)\.(\w+)#");
            Assert.Contains(read, m => m.Value == "#RequestUser.DateForApproval#");
            foreach (Match used in read)
            {
                var type = used.Groups[1].Value == "entry" ? typeof(TalleRex.EnterpriseServer.Base.CheckIn.CheckInEntryInfo) : r.GetType();
                Assert.NotNull(type.GetProperty(used.Groups[2].Value));
            }
        }

        [Fact]
        public void Service_level_licence_offers_are_read_and_written_in_the_SupportServiceLevelsLicenses_table()
        {
            var migrations = Path.Combine(Root(), "TalleRex.EnterpriseServer.DataBase/src/DataBase/Migrations");
            var procedures = File.ReadAllText(Path.Combine(migrations, "Migration5053.cs"));
            Assert.Equal(3, Regex.Matches(procedures, @"\[dbo\]\.\[SupportServiceLevelsLicenses\]").Count);
            Assert.DoesNotMatch(@"CREATE\s+TABLE", procedures);
            Assert.Matches(@"CREATE TABLE SupportServiceLevelsLicenses \(\s*Id int not null identity PRIMARY KEY,\s*LevelId int not null,\s*OfferId nvarchar",
                File.ReadAllText(Path.Combine(migrations, "Migration4496.cs")));
        }
    }
}
