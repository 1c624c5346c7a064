using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Xunit;
using Older = TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Base.Tests
{
    public class ModelRulesTests
    {
        [Fact]
        public void ALetterListsItsPlaceholdersWithKindsLabelsAndValues()
        {
            var letter = new EcommerceSubscriptionChangeLetter { UserId = 7, User = new UserInfo { Username = "jdoe" }, OldTerm = "Monthly" };

            var statements = letter.GetStatements(letter).ToList();

            // [IgnoreStatement] hides UserId; [Statement(PropertyName = "user")] renames User.
            Assert.DoesNotContain(statements, s => s.PropertyName == "UserId");
            var user = Assert.Single(statements, s => s.PropertyName == "user");
            Assert.Equal("object", user.Type);
            Assert.Contains(user.Items, s => s.PropertyName == "Username" && s.Type == "string");
            Assert.Same(letter.User, user.PropertyValue);

            var oldTerm = Assert.Single(statements, s => s.PropertyName == "OldTerm");
            Assert.Equal("Old Term", oldTerm.DisplayName);
            Assert.Equal("string", oldTerm.Type);
            Assert.Equal("Monthly", oldTerm.PropertyValue);
        }

        [Fact]
        public void AnArrayOfReportItemsOffersTheItemsFields()
        {
            var logItems = Assert.Single(new StatementModel().GetStatements(typeof(RemoveExpiredGuestUsersLetter)), s => s.PropertyName == "LogItems");
            Assert.Contains(logItems.Items, s => s.PropertyName == "ErrorMessage");
            Assert.DoesNotContain(logItems.Items, s => s.PropertyName == "Length");

            var older = new Older.StatementModel().GetStatements(typeof(Older.RemoveExpiredGuestUsersLetter));
            Assert.Contains(Assert.Single(older, s => s.PropertyName == "LogItems").Items, s => s.PropertyName == "ErrorMessage");
        }

        [Fact]
        public void ABillingPolicyFieldIsReadAtItsPlaceWhenAnEarlierOneIsLeftEmpty()
        {
            // As the Azure billing policy editor writes it, with the default budget (field 1) left empty.
            var settings = new UserSettings { [UserSettings.AZURE_BILLING_POLICY] = "1;;1;500;80;;1;1;0;False;0;30;" };

            Assert.Equal(0, settings.GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 1));
            Assert.Equal(500, settings.GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 3));
            Assert.Equal(80, settings.GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 4));
        }

        [Fact]
        public void ThePackageSummaryLetterOffersTheAddressKeysOfItsItemsTable()
        {
            var letter = new PackageSummaryLetter();

            var statements = letter.GetStatements(letter).ToList();

            // The sending code adds each Items key to the template's values (PackageSummaryLetterExtension).
            Assert.Contains(statements, s => s.PropertyName == "MySQLAddress" && s.Type == "string");
            Assert.Contains(statements, s => s.PropertyName == "MsSqlServerExternalAddress");
            Assert.DoesNotContain(statements, s => s.PropertyName == "Items");
        }

        [Fact]
        public void TheEarliestRequiredUpdateIsFoundWhenTheAgentSendsNoListForACategory()
        {
            var agent = Newtonsoft.Json.JsonConvert.DeserializeObject<TalleRex.EnterpriseServer.Base.WindowsAgent.Base.AgentInfo>(
                "{\"SystemInfo\":{\"Updates\":{\"CriticalUpdates\":[{\"Title\":\"KB1\",\"LastDeploymentChangeTime\":\"2024-03-01T00:00:00\"}]," +
                "\"SecurityUpdates\":null,\"ServicePacks\":null,\"UpdateRollups\":null,\"Updates\":null}}}");

            Assert.Equal(new DateTime(2024, 3, 1), agent.GetCriticalUpdatesEarliestDate());
        }

        [Fact]
        public void TheDeviceReportOffersOnlyItsChecksNotItsSettingKeys()
        {
            var values = DevicesReportParametersTaskValues.GetParametersValues;

            Assert.DoesNotContain(DevicesReportParametersTask.EMAIL, values);
            Assert.DoesNotContain(DevicesReportParametersTask.ORGANIZATION_ID, values);
            Assert.DoesNotContain(DevicesReportParametersTask.WINDOWS11_COMPATIBLE, values);
            Assert.DoesNotContain(DevicesReportParametersTask.ALL_DEVICES, values);
            Assert.Contains(DevicesReportParametersTask.ONLINE_DEVICES, values);
            Assert.Contains(DevicesReportParametersTask.UNMANAGED_DEVICES, values);
            Assert.Equal(25, values.Count);

            var filtered = new DevicesStatusFiltered();
            filtered.InitStatuses();
            Assert.Equal(values.Count, filtered.Devices.Count);
        }

        [Fact]
        public void ALicenseChangeIsReadFromItsPipeSeparatedFormAndRemoveWins()
        {
            var change = new ChangeLicenseAction("11|22|old-offer|new-offer|false");
            Assert.Equal(11, change.ItemId);
            Assert.Equal(22, change.AccountId);
            Assert.Equal(ActionType.Change, change.ActionType);

            Assert.Equal(ActionType.Add, new ChangeLicenseAction("1|2||new-offer|false").ActionType);
            Assert.Equal(ActionType.Remove, new ChangeLicenseAction("1|2|old-offer|new-offer|true").ActionType);
            Assert.Equal(ActionType.Undefined, new ChangeLicenseAction("1|2|||false").ActionType);
            Assert.ThrowsAny<Exception>(() => new ChangeLicenseAction("1|2"));
        }

        [Fact]
        public void APhoneNumberIsStoredNationallyInTheDefaultCountryAndInternationallyElsewhere()
        {
            Assert.Equal("(201) 555-0123", PhoneNumberFormatsHelper.FormatForStoring("2015550123", "US", "us"));
            Assert.Equal("+1 201-555-0123", PhoneNumberFormatsHelper.FormatForStoring("2015550123", "US", "GB"));
            Assert.Equal(string.Empty, PhoneNumberFormatsHelper.FormatForStoring("12", "US", "US"));
            Assert.Equal("+12015550123", PhoneNumberFormatsHelper.FormatForSmsSending("(201) 555-0123", "US"));
            Assert.Throws<ArgumentNullException>(() => PhoneNumberFormatsHelper.FormatForStoring("2015550123", "US", null));
        }
    }
}
