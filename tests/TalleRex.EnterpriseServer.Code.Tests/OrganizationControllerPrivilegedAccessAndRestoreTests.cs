using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // OrganizationController: a privileged access request confirmed by its code goes to the customer's authorizers; a
    // deleted user's licences are matched against the seats left and restored as chosen.
    public class OrganizationControllerPrivilegedAccessAndRestoreTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        private static IDataReader Row(params (string Name, object Value)[] columns)
        {
            var table = new DataTable();
            foreach (var (name, value) in columns)
                table.Columns.Add(name, value.GetType());
            table.Rows.Add(columns.Select(c => c.Value).ToArray());
            return table.CreateDataReader();
        }

        [Fact]
        public void A_confirmed_request_is_stored_with_its_shadow_groups_and_goes_to_the_customers_authorizers()
        {
            var confirm = Guid.NewGuid();
            var stored = Guid.Empty;
            var data = Fake<IDataProvider>((name, args) => name switch
            {
                nameof(IDataProvider.GetGeneralAccessTokenByGuid) => (string)args[0] == confirm.ToString() ? new GeneralAccessToken { TokenData = "4711" } : null,
                nameof(IDataProvider.GetServicePAMShadowGroupById) => Row(("Id", args[0]), ("DisplayName", "Domain admins"), ("ShadowGroup", "PAM-DA"), ("RequiredAuthentication", true)),
                nameof(IDataProvider.AddPrivilegedAccessManagementRequest) => (stored = (Guid)args[0]) == Guid.Empty ? 0 : 31,
                nameof(IDataProvider.GetPrivilegedAccessManagementRequestByGuid) => Row(("Id", 31), ("AccessTokenGuid", args[0]), ("CustomerId", 3), ("AccessUserId", 12), ("TimeToLeave", 3600), ("AccessStatus", 1)),
                _ => null
            }, out var dataCalls);
            var policy = new UserSettings();
            policy[UserSettings.PRIVILEGED_ACCESS_MANAGEMENT_AUTHORIZERS] = "8, 9";
            var users = Fake<IUserController>((name, args) => name switch
            {
                nameof(IUserController.GetUserSettings) => (int)args[0] == 3 ? policy : new UserSettings(),
                nameof(IUserController.GetUser) => new UserInfoInternal { UserId = (int)args[0], Email = "u" + args[0] + "@x.test" },
                _ => null
            }, out _);
            var mail = Fake<IMailHelper>((_, _) => null, out var mails);
            var tasks = Fake<ITaskManager>((name, args) => name == nameof(ITaskManager.WriteError) ? args[0] : null, out _);
            var controller = new OrganizationController(null, data, tasks, null, null, new Defer<IUserController>(() => users), null, null, null, null, null, null, null,
                new Defer<IMailHelper>(() => mail), null, null, null, null);

            var request = new CreatePAMRequestData
            {
                CustomerId = 3, AccessUserId = 12, TimeToLeave = 3600, ShadowGroupIds = new[] { 5 }, ConfirmPageUrl = "https://panel.test/Review",
                ConfirmationRequestToken = confirm, ConfirmationRequestPincode = "4711"
            };
            Assert.Equal(CreatePamRequestResult.RequestCreated, controller.CreatePrivilegedAccessManagementRequest(request));

            Assert.Equal(new object[] { 31, 5, "Domain admins", "PAM-DA", true }, dataCalls.Calls.Single(c => c.Name == nameof(IDataProvider.AddPAMRequestShadowGroup)).Args);
            var letters = mails.Calls.Where(c => c.Name == nameof(IMailHelper.SendMessageWithMapImageAttachment)).ToList();
            Assert.Equal(new[] { "u8@x.test", "u9@x.test" }, letters.Select(c => (string)c.Args[2]));
            Assert.Equal("https://panel.test/Review?AccessToken=" + stored, ((Hashtable)letters[0].Args[5])["ConfirmationLink"]);
            Assert.True(controller.CheckIfUserIsPAMAuthorizer(3, 9));
            Assert.False(controller.CheckIfUserIsPAMAuthorizer(3, 12));

            request.ConfirmationRequestPincode = "0000";
            Assert.Throws<UnauthorizedAccessException>(() => controller.CreatePrivilegedAccessManagementRequest(request));
        }

        [Fact]
        public void A_deleted_users_licences_are_matched_to_the_seats_left_and_one_needing_a_billable_seat_waits_for_confirmation()
        {
            var data = Fake<IDataProvider>((name, args) => name switch
            {
                nameof(IDataProvider.GetExchangeAccount) => Row(("AccountId", 12), ("ItemId", 7), ("AccountName", "ann")),
                nameof(IDataProvider.GetOrganizationDeletedUser) => Row(("AccountID", 12), ("OriginAT", 1), ("KindOfLicenses", "E3,TEAMS,E3")),
                _ => null
            }, out _);
            List<O365UserLicense> assigned = null;
            var online = Fake<IMicrosoftOnlineServicesController>((name, args) => name switch
            {
                nameof(IMicrosoftOnlineServicesController.GetOfferQuota) => (string)args[1] == "E3"
                    ? new QuotaValueInfo { QuotaAllocatedValue = 10, QuotaUsedValue = 10 } : new QuotaValueInfo { QuotaAllocatedValue = -1 },
                nameof(IMicrosoftOnlineServicesController.GetO365Offer) => new O365Offer { DisplayName = "Offer " + args[0] },
                nameof(IMicrosoftOnlineServicesController.GetUserO365Licenses) => new List<O365UserLicense>(),
                nameof(IMicrosoftOnlineServicesController.UpdateUserO365Licenses) => (assigned = ((IEnumerable<O365UserLicense>)args[2]).ToList()) == null ? null : new ResultObject { IsSuccess = true },
                _ => null
            }, out _);
            var controller = new OrganizationController(null, data, null, null, null, null, null, null, null, null,
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, null, null, null, null, null);

            var matches = controller.MatchLicensesForRestore(7, 12);
            Assert.Equal(new[] { ("E3", 0, true), ("TEAMS", -1, false) }, matches.Select(m => (m.OfferId, m.FreeSeats, m.RequiresBillableSeat)));

            var messages = controller.RestoreLicenses(7, 12, 1, new[] { "e3", "TEAMS" }, false);
            Assert.Equal("TEAMS", Assert.Single(assigned).OfferId);
            Assert.Contains(messages, m => m.StartsWith("Offer E3 is not restored"));

            controller.RestoreLicenses(7, 12, 1, new[] { "e3" }, true);
            Assert.Equal("E3", Assert.Single(assigned).OfferId);
        }
    }
}
