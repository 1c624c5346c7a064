using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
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

    /// <summary>
    /// The account's stored reply signature and local-signature block, or null for an unknown
    /// account.
    /// </summary>
    private ExchangeAccountsEntity GetAccountSignatureColumns(int accountId)
    {
        using var dbContext = _dbContextFactory.Create();
        return dbContext.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId);
    }

    private void UpdateAccountSignatureColumns(int accountId, Action<ExchangeAccountsEntity> update)
    {
        using var dbContext = _dbContextFactory.Create();
        ExchangeAccountsEntity account = dbContext.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId)
            ?? throw new ArgumentException($"Account {accountId} was not found");
        update(account);
        dbContext.SaveChanges();
    }

    /// <summary>
    /// The account's signatures (0 counts as none) and local-signature block; whether the user may
    /// choose comes from the organization's settings. Null for an unknown account.
    /// </summary>
    public EmailSignatureSettings GetEmailSignatureSettings(int accountId)
    {
        ExchangeAccountsEntity columns = GetAccountSignatureColumns(accountId);
        if (columns == null)
        {
            return null;
        }

        int signatureId = _dataProvider.GetExchangeAccountEmailSignatureId(accountId);
        EmailSignatureSettings organizationSettings = _organizationController.Value.GetOrganizationEmailSignatureSettings(columns.ItemID);
        return new EmailSignatureSettings
        {
            SignatureId = signatureId > 0 ? signatureId : null,
            ReplySignatureId = columns.EmailReplySignatureId > 0 ? columns.EmailReplySignatureId : null,
            BlockLocalSignatures = columns.BlockLocalSignatures ?? false,
            AllowUserControl = organizationSettings?.AllowUserControl ?? false
        };
    }

    /// <summary>
    /// The account's settings, or the organization's own for accountId 0.
    /// </summary>
    public EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, int itemId)
    {
        return accountId > 0
            ? GetEmailSignatureSettings(accountId)
            : _organizationController.Value.GetOrganizationEmailSignatureSettings(itemId);
    }

    public ExchangeAccountSignatureIds GetExchangeAccountSignatureIds(int accountId, int itemId)
    {
        EmailSignatureSettings settings = GetEmailSignatureSettings(accountId);
        return new ExchangeAccountSignatureIds
        {
            EmailSignatureId = settings?.SignatureId,
            ReplySignatureId = settings?.ReplySignatureId
        };
    }

    /// <summary>
    /// Keeps the account's reply signature (null or 0: none).
    /// </summary>
    public void SetExchangeAccountReplySignature(int accountId, int? replySignatureId, int itemId)
    {
        UpdateAccountSignatureColumns(accountId, a => a.EmailReplySignatureId = replySignatureId > 0 ? replySignatureId : null);
    }

    public void UpdateReplySignature(int replySignatureId, int accountId, int orgItemId)
    {
        SetExchangeAccountReplySignature(accountId, replySignatureId, orgItemId);
    }

    /// <summary>
    /// Sets the new-mail signature on the mailbox; null or 0 takes it away.
    /// </summary>
    public Task SetExchangeAccountDefaultSignature(int accountId, int? signatureId, int itemId)
    {
        if (signatureId > 0)
        {
            SetExchangeAccountEmailSignature(accountId, signatureId.Value, itemId);
            return Task.CompletedTask;
        }

        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        exchange.SetMailboxSignature(account.UserPrincipalName, null, null);
        _dataProvider.SetExchangeAccountEmailSignatureId(accountId, 0);
        return Task.CompletedTask;
    }

    public async Task SetExchangeAccountSignaturesAsync(int accountId, int? emailSignatureId, int? replySignatureId, int itemId)
    {
        await SetExchangeAccountDefaultSignature(accountId, emailSignatureId, itemId);
        SetExchangeAccountReplySignature(accountId, replySignatureId, itemId);
    }

    public void SetSignatureBlockLocal(int itemId, int accountId, bool blockLocal)
    {
        UpdateAccountSignatureColumns(accountId, a => a.BlockLocalSignatures = blockLocal);
    }
}
