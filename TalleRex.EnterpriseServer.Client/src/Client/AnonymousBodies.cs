// The request bodies that esEcommerce.InvoiceTermsAndProducts, esMicrosoftOnlineServices.GroupsGuestsAndIntunePolicies and esWindowsAgent.DeviceCommands build
// as new EmptyBody(), new SubscriptionBillingAddressBody<,>(...), new ScreenConnectFrameUrlBody<,,,,>(...) and the like, where every other proxy writes an anonymous object
// (new { }, new { userId, subscriptionId }). Each member takes the name of the argument it is built from, as an
// anonymous object's would; those are the parameter names of the enterprise server's actions (TalleRex.EnterpriseServer, e.g.
// EsEcommerceController.GetEcSubscriptionBillingAddress(userId, subscriptionId),
// esWindowsAgentController.RemoveHeartbeatCommandFlagByGuid(guid, flag)).
namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>An empty body: the action takes no parameter.</summary>
    internal sealed class EmptyBody
    {
    }

    internal sealed class HeartbeatCommandFlagBody<TGuid, TFlag>
    {
        public HeartbeatCommandFlagBody(TGuid guid, TFlag flag)
        {
            this.guid = guid;
            this.flag = flag;
        }

        public TGuid guid { get; }
        public TFlag flag { get; }
    }

    internal sealed class ScreenConnectFrameUrlBody<TDeviceId, TDeviceGuid, TScreenConnectId, TClientIp, TUserName>
    {
        public ScreenConnectFrameUrlBody(TDeviceId deviceId, TDeviceGuid deviceGuid, TScreenConnectId screenConnectId, TClientIp clientIp, TUserName userName)
        {
            this.deviceId = deviceId;
            this.deviceGuid = deviceGuid;
            this.screenConnectId = screenConnectId;
            this.clientIp = clientIp;
            this.userName = userName;
        }

        public TDeviceId deviceId { get; }
        public TDeviceGuid deviceGuid { get; }
        public TScreenConnectId screenConnectId { get; }
        public TClientIp clientIp { get; }
        public TUserName userName { get; }
    }

    internal sealed class ScreenConnectTimeLineBody<TDeviceGuid, TSessionId, TStartDate, TEndDate>
    {
        public ScreenConnectTimeLineBody(TDeviceGuid deviceGuid, TSessionId sessionId, TStartDate startDate, TEndDate endDate)
        {
            this.deviceGuid = deviceGuid;
            this.sessionId = sessionId;
            this.startDate = startDate;
            this.endDate = endDate;
        }

        public TDeviceGuid deviceGuid { get; }
        public TSessionId sessionId { get; }
        public TStartDate startDate { get; }
        public TEndDate endDate { get; }
    }

    internal sealed class DeviceLogBody<TDeviceId, TLogType, TSource, TMessage>
    {
        public DeviceLogBody(TDeviceId deviceId, TLogType logType, TSource source, TMessage message)
        {
            this.deviceId = deviceId;
            this.logType = logType;
            this.source = source;
            this.message = message;
        }

        public TDeviceId deviceId { get; }
        public TLogType logType { get; }
        public TSource source { get; }
        public TMessage message { get; }
    }

    internal sealed class HideWindowsUpdateBody<TDeviceId, TUpdateTitle>
    {
        public HideWindowsUpdateBody(TDeviceId deviceId, TUpdateTitle updateTitle)
        {
            this.deviceId = deviceId;
            this.updateTitle = updateTitle;
        }

        public TDeviceId deviceId { get; }
        public TUpdateTitle updateTitle { get; }
    }

    internal sealed class FirewallCommandBody<TDeviceId, TCommand>
    {
        public FirewallCommandBody(TDeviceId deviceId, TCommand command)
        {
            this.deviceId = deviceId;
            this.command = command;
        }

        public TDeviceId deviceId { get; }
        public TCommand command { get; }
    }

    internal sealed class SetInfoBody<TDeviceId, TInfo>
    {
        public SetInfoBody(TDeviceId deviceId, TInfo info)
        {
            this.deviceId = deviceId;
            this.info = info;
        }

        public TDeviceId deviceId { get; }
        public TInfo info { get; }
    }

    internal sealed class LocationByIPAddressBody<TIpAddress, TOrgItemId>
    {
        public LocationByIPAddressBody(TIpAddress ipAddress, TOrgItemId orgItemId)
        {
            this.ipAddress = ipAddress;
            this.orgItemId = orgItemId;
        }

        public TIpAddress ipAddress { get; }
        public TOrgItemId orgItemId { get; }
    }

    internal sealed class RenameDeviceBody<TDeviceId, TName>
    {
        public RenameDeviceBody(TDeviceId deviceId, TName name)
        {
            this.deviceId = deviceId;
            this.name = name;
        }

        public TDeviceId deviceId { get; }
        public TName name { get; }
    }

    internal sealed class SubscriptionBillingAddressBody<TUserId, TSubscriptionId>
    {
        public SubscriptionBillingAddressBody(TUserId userId, TSubscriptionId subscriptionId)
        {
            this.userId = userId;
            this.subscriptionId = subscriptionId;
        }

        public TUserId userId { get; }
        public TSubscriptionId subscriptionId { get; }
    }

    internal sealed class ProductPricingBody<TPlanId, TCost, TPrices, TAllowLargeChange>
    {
        public ProductPricingBody(TPlanId planId, TCost cost, TPrices prices, TAllowLargeChange allowLargeChange)
        {
            this.planId = planId;
            this.cost = cost;
            this.prices = prices;
            this.allowLargeChange = allowLargeChange;
        }

        public TPlanId planId { get; }
        public TCost cost { get; }
        public TPrices prices { get; }
        public TAllowLargeChange allowLargeChange { get; }
    }

    internal sealed class UnSyncGroupBody<TItemId, TAccountId>
    {
        public UnSyncGroupBody(TItemId itemId, TAccountId accountId)
        {
            this.itemId = itemId;
            this.accountId = accountId;
        }

        public TItemId itemId { get; }
        public TAccountId accountId { get; }
    }

    internal sealed class DeleteMicrosoft365GroupBody<TItemId, TGroupId>
    {
        public DeleteMicrosoft365GroupBody(TItemId itemId, TGroupId groupId)
        {
            this.itemId = itemId;
            this.groupId = groupId;
        }

        public TItemId itemId { get; }
        public TGroupId groupId { get; }
    }

    internal sealed class GroupMembersBody<TItemId, TGroupId, TMembers>
    {
        public GroupMembersBody(TItemId itemId, TGroupId groupId, TMembers members)
        {
            this.itemId = itemId;
            this.groupId = groupId;
            this.members = members;
        }

        public TItemId itemId { get; }
        public TGroupId groupId { get; }
        public TMembers members { get; }
    }

    internal sealed class UpdateMicrosoft365GroupBody<TItemId, TGroupId, TDisplayName, TMailNickname, TDescription, TOwnersUserPrincipalNames>
    {
        public UpdateMicrosoft365GroupBody(TItemId itemId, TGroupId groupId, TDisplayName displayName, TMailNickname mailNickname, TDescription description, TOwnersUserPrincipalNames ownersUserPrincipalNames)
        {
            this.itemId = itemId;
            this.groupId = groupId;
            this.displayName = displayName;
            this.mailNickname = mailNickname;
            this.description = description;
            this.ownersUserPrincipalNames = ownersUserPrincipalNames;
        }

        public TItemId itemId { get; }
        public TGroupId groupId { get; }
        public TDisplayName displayName { get; }
        public TMailNickname mailNickname { get; }
        public TDescription description { get; }
        public TOwnersUserPrincipalNames ownersUserPrincipalNames { get; }
    }

    internal sealed class CreateMicrosoft365GroupBody<TItemId, TDisplayName, TMailNickname, TDescription, TOwnersUserPrincipalNames>
    {
        public CreateMicrosoft365GroupBody(TItemId itemId, TDisplayName displayName, TMailNickname mailNickname, TDescription description, TOwnersUserPrincipalNames ownersUserPrincipalNames)
        {
            this.itemId = itemId;
            this.displayName = displayName;
            this.mailNickname = mailNickname;
            this.description = description;
            this.ownersUserPrincipalNames = ownersUserPrincipalNames;
        }

        public TItemId itemId { get; }
        public TDisplayName displayName { get; }
        public TMailNickname mailNickname { get; }
        public TDescription description { get; }
        public TOwnersUserPrincipalNames ownersUserPrincipalNames { get; }
    }

    internal sealed class GuestUsersPagedBody<TItemId, TNoLoginFilter, TFilterColumn, TFilterValue, TSortColumn, TStartRow, TMaximumRows>
    {
        public GuestUsersPagedBody(TItemId itemId, TNoLoginFilter noLoginFilter, TFilterColumn filterColumn, TFilterValue filterValue, TSortColumn sortColumn, TStartRow startRow, TMaximumRows maximumRows)
        {
            this.itemId = itemId;
            this.noLoginFilter = noLoginFilter;
            this.filterColumn = filterColumn;
            this.filterValue = filterValue;
            this.sortColumn = sortColumn;
            this.startRow = startRow;
            this.maximumRows = maximumRows;
        }

        public TItemId itemId { get; }
        public TNoLoginFilter noLoginFilter { get; }
        public TFilterColumn filterColumn { get; }
        public TFilterValue filterValue { get; }
        public TSortColumn sortColumn { get; }
        public TStartRow startRow { get; }
        public TMaximumRows maximumRows { get; }
    }

    internal sealed class RemoveGuestUserBody<TItemId, TUserPrincipalName, TObjectId>
    {
        public RemoveGuestUserBody(TItemId itemId, TUserPrincipalName userPrincipalName, TObjectId objectId)
        {
            this.itemId = itemId;
            this.userPrincipalName = userPrincipalName;
            this.objectId = objectId;
        }

        public TItemId itemId { get; }
        public TUserPrincipalName userPrincipalName { get; }
        public TObjectId objectId { get; }
    }

    internal sealed class GuestUserBody<TItemId, TObjectId>
    {
        public GuestUserBody(TItemId itemId, TObjectId objectId)
        {
            this.itemId = itemId;
            this.objectId = objectId;
        }

        public TItemId itemId { get; }
        public TObjectId objectId { get; }
    }

    internal sealed class InviteGuestUserBody<TItemId, TEmailAddress, TInviteMessage, TExpirationTimeInDays, TRedirectUrl, TDisplayName>
    {
        public InviteGuestUserBody(TItemId itemId, TEmailAddress emailAddress, TInviteMessage inviteMessage, TExpirationTimeInDays expirationTimeInDays, TRedirectUrl redirectUrl, TDisplayName displayName)
        {
            this.itemId = itemId;
            this.emailAddress = emailAddress;
            this.inviteMessage = inviteMessage;
            this.expirationTimeInDays = expirationTimeInDays;
            this.redirectUrl = redirectUrl;
            this.displayName = displayName;
        }

        public TItemId itemId { get; }
        public TEmailAddress emailAddress { get; }
        public TInviteMessage inviteMessage { get; }
        public TExpirationTimeInDays expirationTimeInDays { get; }
        public TRedirectUrl redirectUrl { get; }
        public TDisplayName displayName { get; }
    }

    internal sealed class GuestUserExpirationTimeBody<TItemId, TObjectId, TExpirationTimeInDays>
    {
        public GuestUserExpirationTimeBody(TItemId itemId, TObjectId objectId, TExpirationTimeInDays expirationTimeInDays)
        {
            this.itemId = itemId;
            this.objectId = objectId;
            this.expirationTimeInDays = expirationTimeInDays;
        }

        public TItemId itemId { get; }
        public TObjectId objectId { get; }
        public TExpirationTimeInDays expirationTimeInDays { get; }
    }

    internal sealed class GuestUserDisplayNameBody<TItemId, TObjectId, TDisplayName>
    {
        public GuestUserDisplayNameBody(TItemId itemId, TObjectId objectId, TDisplayName displayName)
        {
            this.itemId = itemId;
            this.objectId = objectId;
            this.displayName = displayName;
        }

        public TItemId itemId { get; }
        public TObjectId objectId { get; }
        public TDisplayName displayName { get; }
    }

    internal sealed class ExportIntuneDevicesPolicyBody<TSettings, TPlatform>
    {
        public ExportIntuneDevicesPolicyBody(TSettings settings, TPlatform platform)
        {
            this.settings = settings;
            this.platform = platform;
        }

        public TSettings settings { get; }
        public TPlatform platform { get; }
    }
}
