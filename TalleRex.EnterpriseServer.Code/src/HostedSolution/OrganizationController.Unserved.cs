using System;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController members: the UKG status flag, Verified ID, and the members that no TalleRex.EnterpriseServer.DataBase table/procedure,
// server-agent or Microsoft Online proxy call serves, which throw NotSupportedException.
public partial class OrganizationController
{

    // The account's ExchangeAccountUkgSettings row (TalleRex.EnterpriseServer.DataBase Migration 5041), which UltiProController reads; no row: false.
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

    public void RevokeSignInSessions(int orgItemId, int accountId)
        => throw new NotSupportedException("Sign-in sessions cannot be revoked: the Microsoft Online proxy has no call for it.");

    public void RevokeAllUserSessions(int orgItemId, int accountId)
        => throw new NotSupportedException("User sessions cannot be revoked: the Microsoft Online proxy has no call for it.");

    public void DisableUserDevices(int orgItemId, int accountId)
        => throw new NotSupportedException("User devices cannot be disabled: the Microsoft Online proxy has no call for it.");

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

    // A valid verification token whose organization has Verified ID configured (IVerifiedIdService.IsConfigured);
    // no store keeps a per-token allowance.
    public bool IsVerifiedIdAllowedForToken(Guid token)
    {
        var accessToken = GetVerificationAccessToken(token);
        return accessToken != null && VerifiedIdService.IsConfigured(accessToken.ItemId);
    }

    public byte[] GetUserThumbnailPhoto(int itemId, int accountId)
        => throw new NotSupportedException("The thumbnail photo cannot be read: the server agent has no call for it.");

    public ResultObject SetUserThumbnailPhoto(int itemId, int accountId, byte[] photo)
        => throw new NotSupportedException("The thumbnail photo cannot be set: the server agent has no call for it.");

}
