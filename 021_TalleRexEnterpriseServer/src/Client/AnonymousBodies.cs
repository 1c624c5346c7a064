// The request bodies that esEcommerce.2, esMicrosoftOnlineServices.23 and esWindowsAgent.5 build
// as new i(), new ii<,>(...), new azd<,,,,>(...) and the like, where every other proxy writes an anonymous object
// (new { }, new { userId, subscriptionId }). Each member takes the name of the argument it is built from, as an
// anonymous object's would; those are the parameter names of the enterprise server's actions (023, e.g.
// EsEcommerceController.GetEcSubscriptionBillingAddress(userId, subscriptionId),
// esWindowsAgentController.RemoveHeartbeatCommandFlagByGuid(guid, flag)).
namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>An empty body: the action takes no parameter.</summary>
    internal sealed class i
    {
    }

    internal sealed class azc<TGuid, TFlag>
    {
        public azc(TGuid guid, TFlag flag)
        {
            this.guid = guid;
            this.flag = flag;
        }

        public TGuid guid { get; }
        public TFlag flag { get; }
    }

    internal sealed class azd<TDeviceId, TDeviceGuid, TScreenConnectId, TClientIp, TUserName>
    {
        public azd(TDeviceId deviceId, TDeviceGuid deviceGuid, TScreenConnectId screenConnectId, TClientIp clientIp, TUserName userName)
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

    internal sealed class aze<TDeviceGuid, TSessionId, TStartDate, TEndDate>
    {
        public aze(TDeviceGuid deviceGuid, TSessionId sessionId, TStartDate startDate, TEndDate endDate)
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

    internal sealed class azf<TDeviceId, TLogType, TSource, TMessage>
    {
        public azf(TDeviceId deviceId, TLogType logType, TSource source, TMessage message)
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

    internal sealed class azg<TDeviceId, TUpdateTitle>
    {
        public azg(TDeviceId deviceId, TUpdateTitle updateTitle)
        {
            this.deviceId = deviceId;
            this.updateTitle = updateTitle;
        }

        public TDeviceId deviceId { get; }
        public TUpdateTitle updateTitle { get; }
    }

    internal sealed class azh<TDeviceId, TCommand>
    {
        public azh(TDeviceId deviceId, TCommand command)
        {
            this.deviceId = deviceId;
            this.command = command;
        }

        public TDeviceId deviceId { get; }
        public TCommand command { get; }
    }

    internal sealed class azi<TDeviceId, TInfo>
    {
        public azi(TDeviceId deviceId, TInfo info)
        {
            this.deviceId = deviceId;
            this.info = info;
        }

        public TDeviceId deviceId { get; }
        public TInfo info { get; }
    }

    internal sealed class azj<TIpAddress, TOrgItemId>
    {
        public azj(TIpAddress ipAddress, TOrgItemId orgItemId)
        {
            this.ipAddress = ipAddress;
            this.orgItemId = orgItemId;
        }

        public TIpAddress ipAddress { get; }
        public TOrgItemId orgItemId { get; }
    }

    internal sealed class azk<TDeviceId, TName>
    {
        public azk(TDeviceId deviceId, TName name)
        {
            this.deviceId = deviceId;
            this.name = name;
        }

        public TDeviceId deviceId { get; }
        public TName name { get; }
    }

    internal sealed class ii<TUserId, TSubscriptionId>
    {
        public ii(TUserId userId, TSubscriptionId subscriptionId)
        {
            this.userId = userId;
            this.subscriptionId = subscriptionId;
        }

        public TUserId userId { get; }
        public TSubscriptionId subscriptionId { get; }
    }

    internal sealed class ij<TPlanId, TCost, TPrices, TAllowLargeChange>
    {
        public ij(TPlanId planId, TCost cost, TPrices prices, TAllowLargeChange allowLargeChange)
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

    internal sealed class le<TItemId, TAccountId>
    {
        public le(TItemId itemId, TAccountId accountId)
        {
            this.itemId = itemId;
            this.accountId = accountId;
        }

        public TItemId itemId { get; }
        public TAccountId accountId { get; }
    }

    internal sealed class yk<TItemId, TGroupId>
    {
        public yk(TItemId itemId, TGroupId groupId)
        {
            this.itemId = itemId;
            this.groupId = groupId;
        }

        public TItemId itemId { get; }
        public TGroupId groupId { get; }
    }

    internal sealed class yl<TItemId, TGroupId, TMembers>
    {
        public yl(TItemId itemId, TGroupId groupId, TMembers members)
        {
            this.itemId = itemId;
            this.groupId = groupId;
            this.members = members;
        }

        public TItemId itemId { get; }
        public TGroupId groupId { get; }
        public TMembers members { get; }
    }

    internal sealed class ym<TItemId, TGroupId, TDisplayName, TMailNickname, TDescription, TOwnersUserPrincipalNames>
    {
        public ym(TItemId itemId, TGroupId groupId, TDisplayName displayName, TMailNickname mailNickname, TDescription description, TOwnersUserPrincipalNames ownersUserPrincipalNames)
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

    internal sealed class yn<TItemId, TDisplayName, TMailNickname, TDescription, TOwnersUserPrincipalNames>
    {
        public yn(TItemId itemId, TDisplayName displayName, TMailNickname mailNickname, TDescription description, TOwnersUserPrincipalNames ownersUserPrincipalNames)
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

    internal sealed class yo<TItemId, TNoLoginFilter, TFilterColumn, TFilterValue, TSortColumn, TStartRow, TMaximumRows>
    {
        public yo(TItemId itemId, TNoLoginFilter noLoginFilter, TFilterColumn filterColumn, TFilterValue filterValue, TSortColumn sortColumn, TStartRow startRow, TMaximumRows maximumRows)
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

    internal sealed class yp<TItemId, TUserPrincipalName, TObjectId>
    {
        public yp(TItemId itemId, TUserPrincipalName userPrincipalName, TObjectId objectId)
        {
            this.itemId = itemId;
            this.userPrincipalName = userPrincipalName;
            this.objectId = objectId;
        }

        public TItemId itemId { get; }
        public TUserPrincipalName userPrincipalName { get; }
        public TObjectId objectId { get; }
    }

    internal sealed class yq<TItemId, TObjectId>
    {
        public yq(TItemId itemId, TObjectId objectId)
        {
            this.itemId = itemId;
            this.objectId = objectId;
        }

        public TItemId itemId { get; }
        public TObjectId objectId { get; }
    }

    internal sealed class yr<TItemId, TEmailAddress, TInviteMessage, TExpirationTimeInDays, TRedirectUrl, TDisplayName>
    {
        public yr(TItemId itemId, TEmailAddress emailAddress, TInviteMessage inviteMessage, TExpirationTimeInDays expirationTimeInDays, TRedirectUrl redirectUrl, TDisplayName displayName)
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

    internal sealed class ys<TItemId, TObjectId, TExpirationTimeInDays>
    {
        public ys(TItemId itemId, TObjectId objectId, TExpirationTimeInDays expirationTimeInDays)
        {
            this.itemId = itemId;
            this.objectId = objectId;
            this.expirationTimeInDays = expirationTimeInDays;
        }

        public TItemId itemId { get; }
        public TObjectId objectId { get; }
        public TExpirationTimeInDays expirationTimeInDays { get; }
    }

    internal sealed class yt<TItemId, TObjectId, TDisplayName>
    {
        public yt(TItemId itemId, TObjectId objectId, TDisplayName displayName)
        {
            this.itemId = itemId;
            this.objectId = objectId;
            this.displayName = displayName;
        }

        public TItemId itemId { get; }
        public TObjectId objectId { get; }
        public TDisplayName displayName { get; }
    }

    internal sealed class yu<TSettings, TPlatform>
    {
        public yu(TSettings settings, TPlatform platform)
        {
            this.settings = settings;
            this.platform = platform;
        }

        public TSettings settings { get; }
        public TPlatform platform { get; }
    }
}
