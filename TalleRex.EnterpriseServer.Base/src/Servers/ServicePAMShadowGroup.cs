using System;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// A shadow group of a service's privileged access management, into which users are put while
    /// their elevated access lasts (UserPAMShadowGroup refers to it by Id).
    /// </summary>
    public class ServicePAMShadowGroup
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        // The other ServicePAMShadowGroup columns (TalleRex.EnterpriseServer.DataBase Migration3161).
        public int ServiceId { get; set; }
        public string ShadowGroup { get; set; }
        public bool RequiredAuthentication { get; set; }
    }
}
