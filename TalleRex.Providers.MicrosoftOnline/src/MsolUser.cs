using System;

namespace TalleRex.Providers.MicrosoftOnline
{
    /// <summary>
    /// A directory user as Get-MsolUser returns it; GetMsolUser fills it.
    /// </summary>
    public class MsolUser
    {
        public string UserPrincipalName { get; set; }
        public Guid? ObjectId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
    }
}
