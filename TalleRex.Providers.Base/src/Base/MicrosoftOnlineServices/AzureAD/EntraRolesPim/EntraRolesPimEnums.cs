using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim
{
    public enum AssignmentType
    {
    }
}
