using System;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half (FINISH round): members whose store or service call exists nowhere in this
// repository (no 018 table/procedure, no server-agent or Microsoft Online proxy call). They refuse, as
// ExchangeServerController.Finish.cs does for the same reason, rather than answer something made up.
public partial class OrganizationController
{
    // Rests on: no model, column or procedure holds a default organization.
    public void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId)
        => throw new NotSupportedException("The default organization cannot be set: no stored procedure or column holds it.");

    // Rests on: the account's ExchangeAccountUkgSettings row (018 Migration 5041), which UltiProController reads; no row: false.
    public bool DoNotDisableUserOnUkgStatus(int accountId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.ExchangeAccountUkgSettings.Find(accountId)?.DoNotDisableUserOnUkgStatus ?? false;
    }

    public void SetDoNotDisableUserOnUkgStatus(int accountId, bool doNotDisableUserOnUkgStatus)
    {
        using var db = _dbContextFactory.Value.Create();
        var settings = db.ExchangeAccountUkgSettings.Find(accountId);
        if (settings == null)
            db.ExchangeAccountUkgSettings.Add(new Data.Entity.Entities.ExchangeAccountUkgSettingsEntity { AccountId = accountId, DoNotDisableUserOnUkgStatus = doNotDisableUserOnUkgStatus });
        else
            settings.DoNotDisableUserOnUkgStatus = doNotDisableUserOnUkgStatus;
        db.SaveChanges();
    }

    // Rests on: the Microsoft Online proxy has no call that revokes a user's sign-in sessions.
    public void RevokeSignInSessions(int orgItemId, int accountId)
        => throw new NotSupportedException("Sign-in sessions cannot be revoked: the Microsoft Online proxy has no call for it.");

    // Rests on: as RevokeSignInSessions.
    public void RevokeAllUserSessions(int orgItemId, int accountId)
        => throw new NotSupportedException("User sessions cannot be revoked: the Microsoft Online proxy has no call for it.");

    // Rests on: the Microsoft Online proxy has no call that disables a user's registered devices.
    public void DisableUserDevices(int orgItemId, int accountId)
        => throw new NotSupportedException("User devices cannot be disabled: the Microsoft Online proxy has no call for it.");

    // Rests on: no Entra sign-in-activity call in the Microsoft Online proxy.
    public OrganizationUser[] GetAadUsersWithLastSignInData(int itemId, out AzureADLicenseEnum? orgAadLicense)
        => throw new NotSupportedException("Last sign-in data cannot be read: the Microsoft Online proxy has no sign-in-activity call.");

    private TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.IVerifiedIdService VerifiedIdService => Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.IVerifiedIdService>(_serviceProvider);

    // The verification token's account, presented through IVerifiedIdService (whose callback sends the notification).
    public VerifiedIdPresentationInfo CreateVerifiedIdPresentationRequest(Guid token)
    {
        var accessToken = GetVerificationAccessToken(token) ?? throw new ArgumentException("Invalid or expired verification token.", nameof(token));
        return VerifiedIdService.CreatePresentationRequest(accessToken.ItemId, accessToken.AccountId, token);
    }

    public VerifiedIdPresentationInfo GetVerifiedIdPresentationStatus(Guid token)
    {
        var accessToken = GetVerificationAccessToken(token) ?? throw new ArgumentException("Invalid or expired verification token.", nameof(token));
        return VerifiedIdService.GetPresentationStatus(accessToken.ItemId, accessToken.AccountId);
    }

    // Rests on: a valid verification token whose organization has Verified ID configured (IVerifiedIdService.IsConfigured);
    // no store keeps a per-token allowance.
    public bool IsVerifiedIdAllowedForToken(Guid token)
    {
        var accessToken = GetVerificationAccessToken(token);
        return accessToken != null && VerifiedIdService.IsConfigured(accessToken.ItemId);
    }

    // Rests on: no table, column or procedure for the blocking exclusion exists in 018 or the EF model.
    public void SetAccountBlockingExcluding(int accountId, bool exclude)
        => throw new NotSupportedException("The blocking exclusion of an account cannot be set: no stored procedure or table holds it.");

    // Rests on: as SetAccountBlockingExcluding.
    public bool GetAccountBlockingExcluding(int accountId)
        => throw new NotSupportedException("The blocking exclusion of an account cannot be read: no stored procedure or table holds it.");

    // Rests on: the server agent's Organizations proxy has no thumbnail call.
    public byte[] GetUserThumbnailPhoto(int itemId, int accountId)
        => throw new NotSupportedException("The thumbnail photo cannot be read: the server agent has no call for it.");

    // Rests on: as GetUserThumbnailPhoto.
    public ResultObject SetUserThumbnailPhoto(int itemId, int accountId, byte[] photo)
        => throw new NotSupportedException("The thumbnail photo cannot be set: the server agent has no call for it.");

    // Rests on: no procedure returns a group's owner and no migration names the AdditionalGroups table's owner.
    public int? GetAdditionalGroupOwnerId(int groupId)
        => throw new NotSupportedException("The owner of an additional group cannot be read: no stored procedure returns it.");

    // Rests on: ExchangeOrganizationDomains' default flag is set by no stored procedure (018) and has no EF set.
    public int SetOrganizationDefaultDomain(int itemId, int domainId)
        => throw new NotSupportedException("The default domain of an organization cannot be set: no stored procedure sets it.");
}
