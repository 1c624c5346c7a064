using System;
using System.Collections;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Email signatures of mailboxes: a stored signature is a template ("#user.DisplayName#" and the
/// like) evaluated for the mailbox's user and set on the mailbox at Exchange.
/// </summary>
public partial class ExchangeServerController
{
    /// <summary>
    /// The values a signature template reads: the mailbox's user with its directory details.
    /// </summary>
    public Hashtable GetSignaturesTemplateItems(int accountId, int orgItemId)
    {
        return new Hashtable
        {
            ["user"] = _organizationController.Value.GetUserGeneralSettings(orgItemId, accountId)
        };
    }

    public string GetExchangeAccountEmailSignatureHtml(EmailSignature signature, Hashtable signatureTemplateItems)
    {
        return _packageController.Value.EvaluateTemplate(signature.Html, signatureTemplateItems);
    }

    /// <summary>
    /// The signature's HTML and text for the user; a user without a primary address of its own
    /// gets the account's.
    /// </summary>
    public Tuple<string, string> GetExchangeAccountEmailSignatureText(OrganizationUser userSettings,
        EmailSignature signature, string accountPrimaryEmailAddress)
    {
        if (signature == null)
        {
            return null;
        }

        if (string.IsNullOrEmpty(userSettings.PrimaryEmailAddress))
        {
            userSettings.PrimaryEmailAddress = accountPrimaryEmailAddress;
        }

        var items = new Hashtable { ["user"] = userSettings };
        return Tuple.Create(
            _packageController.Value.EvaluateTemplate(signature.Html, items),
            _packageController.Value.EvaluateTemplate(signature.Text, items));
    }

    /// <summary>
    /// The stored signature's HTML and text for the account's user; null for an unknown signature
    /// or account.
    /// </summary>
    public Tuple<string, string> GetExchangeAccountEmailSignatureText(int accountId, int itemId, int signatureId)
    {
        EmailSignature signature = _organizationController.Value.GetEmailSignatureById(signatureId);
        ExchangeAccount account = GetAccount(itemId, accountId);
        if (signature == null || account == null)
        {
            return null;
        }

        OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
        return GetExchangeAccountEmailSignatureText(user, signature, account.PrimaryEmailAddress);
    }

    /// <summary>
    /// Sets the signature on the mailbox; with storeToDb the account then keeps its id (only after
    /// Exchange took it).
    /// </summary>
    public void SetExchangeAccountEmailSignature(int accountId, int emailSignatureId, int itemId, bool storeToDb = true)
    {
        using (_taskManager.StartTask(TaskSource, "SET_MAILBOX_SIGNATURE", accountId, itemId))
        {
            try
            {
                var (_, account, exchange) = GetMailboxContext(itemId, accountId);
                Tuple<string, string> signature = GetExchangeAccountEmailSignatureText(accountId, itemId, emailSignatureId);
                exchange.SetMailboxSignature(account.UserPrincipalName, signature?.Item1, signature?.Item2);

                if (storeToDb)
                {
                    _dataProvider.SetExchangeAccountEmailSignatureId(accountId, emailSignatureId);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Sets the organization's default signature on its mailboxes: with isSetupToDefault on those
    /// that have no signature yet, otherwise on those already on the default (to refresh them).
    /// One mailbox's failure is logged and the rest go on.
    /// </summary>
    public void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false)
    {
        using (_taskManager.StartTask(TaskSource, "UPDATE_ORGANIZATION_EXCHANGE_ACCOUNTS_EMAIL_SIGNATURES", itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return;
                }

                EmailSignatureSettings settings = _organizationController.Value.GetOrganizationEmailSignatureSettings(itemId);
                if (settings?.SignatureId == null || settings.SignatureId <= 0)
                {
                    return;
                }

                int defaultSignatureId = settings.SignatureId.Value;
                foreach (ExchangeAccount account in GetExchangeMailboxes(itemId))
                {
                    try
                    {
                        int existingSignatureId = _dataProvider.GetExchangeAccountEmailSignatureId(account.AccountId);
                        if (isSetupToDefault ? existingSignatureId > 0 : existingSignatureId != defaultSignatureId)
                        {
                            continue;
                        }

                        SetExchangeAccountEmailSignature(account.AccountId, defaultSignatureId, itemId);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }
}
