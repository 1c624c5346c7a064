using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.System;
using Twilio.Clients;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: a user's mailbox addresses and SMS.
public partial class OrganizationController
{
    #region Mailbox addresses (kept by the Exchange controller)

    public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
    {
        return _exchangeServerController.Value.GetMailboxEmailAddresses(itemId, accountId);
    }

    public int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress)
    {
        return _exchangeServerController.Value.AddMailboxEmailAddress(itemId, accountId, emailAddress);
    }

    public int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress)
    {
        return _exchangeServerController.Value.SetMailboxPrimaryEmailAddress(itemId, accountId, emailAddress);
    }

    public int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses)
    {
        return _exchangeServerController.Value.DeleteMailboxEmailAddresses(itemId, accountId, emailAddresses);
    }

    #endregion

    #region SMS

    public MessageResource SendSms(string to, string body, string toPhoneCountryCode = null)
    {
        // Through the Twilio account of the system settings; a number given with its country is
        // sent in E.164 form (a number the country does not allow goes as it was given).
        var settings = _systemController.Value.GetSystemSettingsActive(SystemSettings.TWILIO_SETTINGS, true);
        var client = new TwilioRestClient(settings.GetValueOrDefault(SystemSettings.TWILIO_ACCOUNTSID_KEY, string.Empty), settings.GetValueOrDefault(SystemSettings.TWILIO_AUTHTOKEN_KEY, string.Empty));
        var formatted = string.IsNullOrEmpty(toPhoneCountryCode) ? string.Empty : PhoneNumberFormatsHelper.FormatForSmsSending(to, toPhoneCountryCode);
        return MessageResource.Create(
            to: new PhoneNumber(string.IsNullOrEmpty(formatted) ? to : formatted),
            from: new PhoneNumber(settings.GetValueOrDefault(SystemSettings.TWILIO_PHONEFROM_KEY, string.Empty)),
            body: body,
            client: client);
    }

    #endregion
}
