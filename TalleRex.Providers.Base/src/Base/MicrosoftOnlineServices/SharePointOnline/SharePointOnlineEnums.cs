using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
    public enum MemberType
    {
        User,
        SharePointGroup,
        AzureAdGroup,
        Group,
        SecurityGroup,
        UnifiedGroup
    }

    public enum RoleDefinition
    {
        Design,
        Edit,
        Contribute,
        Read,
        FullControl,
        ViewOnly,
        Undefined,
        None,
        Unspecified,
        LimitedAccess
    }

    public enum SharePointOnlineErrorKind
    {
    }
}
