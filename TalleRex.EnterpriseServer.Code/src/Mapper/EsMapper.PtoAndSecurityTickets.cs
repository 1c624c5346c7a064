/*
 * Declares Mapperly mappings that convert between database entity classes, ConnectWise proxy and
 * model types, and service models for PTO requests, SLAs, Office 365 offers, Azure workspaces and
 * backup settings, device owner types and ConnectWise ticket records. Most methods are partial, so
 * Mapperly generates their bodies by copying properties whose names match; the attributes rename
 * members, skip members such as RowTimestamp, or pair enum values. Where a member needs a cast or
 * a lookup, a private Core mapping handles the rest. A handwritten public wrapper, marked as the
 * default user mapping, then null-checks the input, calls Core and sets the skipped members.
 */
using System.Diagnostics.CodeAnalysis;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    public static partial TicketAltInfo? ToTicketAltInfo(TicketIndexWithAltInfo? source);

    /// <summary>
    /// Default = false keeps Mapperly from choosing this method on its own when another generated
    /// mapping needs an SLA-to-SlaType conversion, so it only runs when called directly.
    /// </summary>
    [UserMapping(Default = false)]
    public static partial SlaType? ToSlaType(ConnectWiseProxy.GeneratedProxy.SLA? source);

    /// <summary>
    /// Pairs the Priority members explicitly; every other member is matched by name.
    /// </summary>
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.SLAPriority.Priority), nameof(TalleRex.EnterpriseServer.Code.ConnectWise.Models.SlaTypePriority.Priority))]
    [UserMapping(Default = false)]
    public static partial SlaTypePriority? ToSlaTypePriority(ConnectWiseProxy.GeneratedProxy.SLAPriority? source);

    /// <summary>
    /// Skips the six members that need navigation data or a cast. ToPtoRequest fills four of them
    /// afterwards; UserEmail and ApprovedByUsername are set by neither method, so they keep
    /// whatever value a new PtoRequest starts with.
    /// </summary>
    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(PtoRequest.UserFirstName))]
    [MapperIgnoreTarget(nameof(PtoRequest.UserLastName))]
    [MapperIgnoreTarget(nameof(PtoRequest.Status))]
    [MapperIgnoreTarget(nameof(PtoRequest.ApprovedByFullName))]
    [MapperIgnoreTarget(nameof(PtoRequest.UserEmail))]
    [MapperIgnoreTarget(nameof(PtoRequest.ApprovedByUsername))]
    private static partial PtoRequest? ToPtoRequestCore(PtoRequestsEntity? source);

    /// <summary>
    /// Default = true makes this wrapper, not the Core method, the mapping Mapperly reuses whenever
    /// another generated method needs PtoRequestsEntity to PtoRequest, for example inside
    /// collections.
    /// </summary>
    [UserMapping(Default = true)]
    public static PtoRequest? ToPtoRequest(PtoRequestsEntity? source)
    {
        // The null check runs before Core, so the members below are only assigned on a result
        // mapped from a non-null source.
        if (source == null) return null;

        var request = ToPtoRequestCore(source);
        // The null-conditional access leaves both name members null when the User navigation is
        // null, for instance when it was not loaded.
        request.UserFirstName = source.User?.FirstName;
        request.UserLastName = source.User?.LastName;
        // The cast from the stored integer does no range check: a stored 7 with no matching member
        // still yields (PtoRequestStatus)7.
        request.Status = (PtoRequestStatus)source.Status;
        // Joins the approver's first and last name with a space; a null part counts as empty in
        // string concatenation, so "Ann" and null give "Ann ". The result is null only when the
        // approver navigation itself is null.
        request.ApprovedByFullName = source.ApprovedByNavigation == null ? null : source.ApprovedByNavigation.FirstName + " " + source.ApprovedByNavigation.LastName;
        return request;
    }

    /// <summary>
    /// UpdatedDate is paired explicitly. The User and ApprovedByNavigation navigations are skipped,
    /// so the entity carries no related objects, and RowTimestamp is left unset rather than taken
    /// from the model.
    /// </summary>
    [MapProperty(nameof(PtoRequest.UpdatedDate), nameof(PtoRequestsEntity.UpdatedDate))]
    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(PtoRequestsEntity.Status))]
    [MapperIgnoreTarget(nameof(PtoRequestsEntity.User))]
    [MapperIgnoreTarget(nameof(PtoRequestsEntity.ApprovedByNavigation))]
    [MapperIgnoreTarget(nameof(PtoRequestsEntity.RowTimestamp))]
    private static partial PtoRequestsEntity? ToPtoRequestsEntityCore(PtoRequest? source);

    [UserMapping(Default = true)]
    public static PtoRequestsEntity? ToPtoRequestsEntity(this PtoRequest? source)
    {
        if (source == null) return null;

        var entity = ToPtoRequestsEntityCore(source);
        // Converts the enum back to its integer, the reverse of the cast in ToPtoRequest, so a
        // round trip keeps the same numeric status.
        entity.Status = (int)source.Status;
        return entity;
    }

    [UserMapping(Default = false)]
    public static partial CheckInApprovalRequestDetail? ToCheckInApprovalRequestDetail(CheckInApprovalRequestDetail? source);

    [UserMapping(Default = false)]
    public static partial CheckInApprovalRequestEntryPoint? ToCheckInApprovalRequestEntryPoint(CheckInApprovalRequestEntryPoint? source);

    /// <summary>
    /// RowTimestamp is excluded, so the model never supplies a value for that entity column.
    /// </summary>
    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(AzureLogAnalyticsWorkspacesEntity.RowTimestamp))]
    public static partial AzureLogAnalyticsWorkspacesEntity? ToAzureLogAnalyticsWorkspacesEntity(AzureLogAnalyticsWorkspace? source);

    [UserMapping(Default = false)]
    public static partial AzureLogAnalyticsWorkspace? ToAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspacesEntity? source);

    /// <summary>
    /// Pairs the three enum members explicitly; __Unspecified is excluded as a source value and has
    /// no DeviceOwnerTypeEnum counterpart.
    /// </summary>
    [MapEnumValue(AadManagedDeviceOwnerType.Company, DeviceOwnerTypeEnum.Company)]
    [MapEnumValue(AadManagedDeviceOwnerType.Personal, DeviceOwnerTypeEnum.Personal)]
    [MapEnumValue(AadManagedDeviceOwnerType.Unknown, DeviceOwnerTypeEnum.Unknown)]
    [MapperIgnoreSourceValue(AadManagedDeviceOwnerType.__Unspecified)]
    public static partial DeviceOwnerTypeEnum ToDeviceOwnerTypeEnum(AadManagedDeviceOwnerType source);

    /// <summary>
    /// The reverse pairing; because __Unspecified is ignored as a target value, no
    /// DeviceOwnerTypeEnum member maps to it.
    /// </summary>
    [MapEnumValue(DeviceOwnerTypeEnum.Company, AadManagedDeviceOwnerType.Company)]
    [MapEnumValue(DeviceOwnerTypeEnum.Personal, AadManagedDeviceOwnerType.Personal)]
    [MapEnumValue(DeviceOwnerTypeEnum.Unknown, AadManagedDeviceOwnerType.Unknown)]
    [MapperIgnoreTargetValue(AadManagedDeviceOwnerType.__Unspecified)]
    public static partial AadManagedDeviceOwnerType ToAadManagedDeviceOwnerType(DeviceOwnerTypeEnum source);

    [UserMapping(Default = false)]
    public static partial AzureBackupsProtectedItemsSettings? ToAzureBackupsProtectedItemsSettings(AzureBackupsProtectedItemsSettingsEntity? source);

    /// <summary>
    /// Besides RowTimestamp, the Item member is skipped, so the entity comes back without it.
    /// </summary>
    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(AzureBackupsProtectedItemsSettingsEntity.RowTimestamp))]
    [MapperIgnoreTarget(nameof(AzureBackupsProtectedItemsSettingsEntity.Item))]
    public static partial AzureBackupsProtectedItemsSettingsEntity? ToAzureBackupsProtectedItemsSettingsEntity(AzureBackupsProtectedItemsSettings? source);

    /// <summary>
    /// The entity spells the member IsAddon and the model IsAddOn; Mapperly matches names exactly,
    /// so the pair is declared here and again, reversed, on the way back.
    /// </summary>
    [UserMapping(Default = false)]
    [MapProperty(nameof(O365OffersEntity.IsAddon), nameof(O365Offer.IsAddOn))]
    public static partial O365Offer? ToO365Offer(O365OffersEntity? source);

    [UserMapping(Default = false)]
    [MapProperty(nameof(O365Offer.IsAddOn), nameof(O365OffersEntity.IsAddon))]
    [MapperIgnoreTarget(nameof(O365OffersEntity.RowTimestamp))]
    public static partial O365OffersEntity? ToO365OffersEntity(O365Offer? source);

    /// <summary>
    /// Bridges the differing casing of ID on the entity and Id on the model, in both directions.
    /// </summary>
    [UserMapping(Default = false)]
    [MapProperty(nameof(O365OfferPriceEntity.ID), nameof(O365OfferPrice.Id))]
    public static partial O365OfferPrice? ToO365OfferPrice(O365OfferPriceEntity? source);

    [UserMapping(Default = false)]
    [MapProperty(nameof(O365OfferPrice.Id), nameof(O365OfferPriceEntity.ID))]
    [MapperIgnoreTarget(nameof(O365OfferPriceEntity.RowTimestamp))]
    public static partial O365OfferPriceEntity? ToO365OfferPriceEntity(O365OfferPrice? source);

    /// <summary>
    /// All six members are paired explicitly even though their names are the same on both sides;
    /// RowTimestamp is the only member excluded.
    /// </summary>
    [UserMapping(Default = false)]
    [MapProperty(nameof(ConnectWiseIncident.Id), nameof(ConnectWiseIncidentEntity.Id))]
    [MapProperty(nameof(ConnectWiseIncident.ItemId), nameof(ConnectWiseIncidentEntity.ItemId))]
    [MapProperty(nameof(ConnectWiseIncident.TicketId), nameof(ConnectWiseIncidentEntity.TicketId))]
    [MapProperty(nameof(ConnectWiseIncident.MicrosoftDefenderIncidentId), nameof(ConnectWiseIncidentEntity.MicrosoftDefenderIncidentId))]
    [MapProperty(nameof(ConnectWiseIncident.CreatedDate), nameof(ConnectWiseIncidentEntity.CreatedDate))]
    [MapProperty(nameof(ConnectWiseIncident.IsTicketClosed), nameof(ConnectWiseIncidentEntity.IsTicketClosed))]
    [MapperIgnoreTarget(nameof(ConnectWiseIncidentEntity.RowTimestamp))]
    public static partial ConnectWiseIncidentEntity? ToConnectWiseIncidentEntity(this ConnectWiseIncident? source);

    /// <summary>
    /// The reverse direction relies on plain name matching and needs no attributes.
    /// </summary>
    [UserMapping(Default = false)]
    public static partial ConnectWiseIncident? ToConnectWiseIncident(this ConnectWiseIncidentEntity? source);

    [UserMapping(Default = false)]
    [MapProperty(nameof(ConnectWiseRiskyUser.Id), nameof(ConnectWiseRiskyUserEntity.Id))]
    [MapProperty(nameof(ConnectWiseRiskyUser.ItemId), nameof(ConnectWiseRiskyUserEntity.ItemId))]
    [MapProperty(nameof(ConnectWiseRiskyUser.TicketId), nameof(ConnectWiseRiskyUserEntity.TicketId))]
    [MapProperty(nameof(ConnectWiseRiskyUser.RiskyUserId), nameof(ConnectWiseRiskyUserEntity.RiskyUserId))]
    [MapProperty(nameof(ConnectWiseRiskyUser.CreatedDate), nameof(ConnectWiseRiskyUserEntity.CreatedDate))]
    [MapperIgnoreTarget(nameof(ConnectWiseRiskyUserEntity.RowTimestamp))]
    public static partial ConnectWiseRiskyUserEntity? ToConnectWiseRiskyUserEntity(this ConnectWiseRiskyUser? source);

    [UserMapping(Default = false)]
    public static partial ConnectWiseRiskyUser? ToConnectWiseRiskyUser(this ConnectWiseRiskyUserEntity? source);

    /// <summary>
    /// Each entity-bound mapping from here down to the Office 365 user ticket mappings skips only
    /// RowTimestamp, and each reverse mapping copies members by name.
    /// </summary>
    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(ConnectWiseRiskySignInEntity.RowTimestamp))]
    public static partial ConnectWiseRiskySignInEntity? ToConnectWiseRiskySignInEntity(this ConnectWiseRiskySignIn? source);

    [UserMapping(Default = false)]
    public static partial ConnectWiseRiskySignIn? ToConnectWiseRiskySignIn(this ConnectWiseRiskySignInEntity? source);

    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(ConnectWiseExpiringAppleCertificateEntity.RowTimestamp))]
    public static partial ConnectWiseExpiringAppleCertificateEntity? ToConnectWiseExpiringAppleCertificateEntity(this ConnectWiseExpiringAppleCertificate? source);

    [UserMapping(Default = false)]
    public static partial ConnectWiseExpiringAppleCertificate? ToConnectWiseExpiringAppleCertificate(this ConnectWiseExpiringAppleCertificateEntity? source);

    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(ConnectWiseExpiringAppleVppTokenEntity.RowTimestamp))]
    public static partial ConnectWiseExpiringAppleVppTokenEntity? ToConnectWiseExpiringAppleVppTokenEntity(this ConnectWiseExpiringAppleVppToken? source);

    [UserMapping(Default = false)]
    public static partial ConnectWiseExpiringAppleVppToken? ToConnectWiseExpiringAppleVppToken(this ConnectWiseExpiringAppleVppTokenEntity? source);

    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(ConnectWiseGlobalAdminWithoutMfaEntity.RowTimestamp))]
    public static partial ConnectWiseGlobalAdminWithoutMfaEntity? ToConnectWiseGlobalAdminWithoutMfaEntity(this ConnectWiseGlobalAdminWithoutMfa? source);

    [UserMapping(Default = false)]
    public static partial ConnectWiseGlobalAdminWithoutMfa? ToConnectWiseGlobalAdminWithoutMfa(this ConnectWiseGlobalAdminWithoutMfaEntity? source);

    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(ConnectWiseMissingO365UserTicketEntity.RowTimestamp))]
    public static partial ConnectWiseMissingO365UserTicketEntity? ToConnectWiseMissingO365UserTicketEntity(this ConnectWiseMissingO365UserTicket? source);

    [UserMapping(Default = false)]
    public static partial ConnectWiseMissingO365UserTicket? ToConnectWiseMissingO365UserTicket(this ConnectWiseMissingO365UserTicketEntity? source);

    /// <summary>
    /// SettingId is skipped because it needs the byte cast done in the public wrapper, and Item is
    /// skipped so the entity comes back without it.
    /// </summary>
    [UserMapping(Default = false)]
    [MapperIgnoreTarget(nameof(SecurityComplianceBaselinePolicySettingStateEntity.SettingId))]
    [MapperIgnoreTarget(nameof(SecurityComplianceBaselinePolicySettingStateEntity.RowTimestamp))]
    [MapperIgnoreTarget(nameof(SecurityComplianceBaselinePolicySettingStateEntity.Item))]
    private static partial SecurityComplianceBaselinePolicySettingStateEntity? ToSecurityComplianceBaselinePolicySettingStateEntityCore(SecurityComplianceBaselinePolicySettingState? source);

    /// <summary>
    /// Marked as the default so that generated mappings needing this conversion go through the
    /// wrapper and receive the cast SettingId.
    /// </summary>
    [UserMapping(Default = true)]
    public static SecurityComplianceBaselinePolicySettingStateEntity? ToSecurityComplianceBaselinePolicySettingStateEntity(SecurityComplianceBaselinePolicySettingState? source)
    {
        if (source == null) return null;

        var entity = ToSecurityComplianceBaselinePolicySettingStateEntityCore(source);
        // The explicit byte cast stores the id in a single byte; if the source is a wider integer,
        // a value above 255 wraps in an unchecked context, for example 300 becomes 44.
        entity.SettingId = (byte)source.SettingId;
        return entity;
    }
}
