using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;



namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// This class holds the userless settings for an organization.  This is the information that can be passed to an organization and allow for the windows agent to 
    /// be installed without a user token.  Many orgs will want an untracked install method, such as an adminsitrator installing onto a kiosk via a usb stick.  This feature allows for that type of
    /// situation. 
    /// </summary>
    [Serializable]
    [XmlRoot("OrganizationDeviceSettings")]
    public class UserlessKeySetting
    {

        /// <summary>
        ///This property will hold the lifetime of the key regarding the number of days the userless key is good for.
        /// </summary>
        public int UserlessKeyLifetime { get; set; }

        /// <summary>
        /// This property is the userless key itself.  This and a account Master key form a combination to specify who this agent belongs to and the lifetimne of this key
        /// to specify how long the user can use this key. 
        /// </summary>
        public string UserlessKey { get; set; }

        /// <summary>
        /// This property holds an exat date time when the key will expire.  This is required because of flexible lifetimes. 
        /// </summary>
        public DateTime? UserlessExpiration { get; set; }

        /// <summary>
        /// return value inidcating if the userless key is expired
        /// </summary>
        public bool IsUserlessExpired
        {
            // Counts as expired when no expiration is set, so a key with no date is never
            // accepted.
            get
            {
                // Expiration exists because lifetimes can vary, so it is the value checked here
                // rather than UserlessKeyLifetime.
                if (!UserlessExpiration.HasValue) return true;
                // Compared against UtcNow, so the stored expiration must be in UTC. A Local value
                // would be off by the zone offset.
                return (DateTime.UtcNow > UserlessExpiration.GetValueOrDefault());

            }

        }

        /// <summary>The stored lifetime (UserlessKeyLifetime) as the enum TalleRex.EnterpriseServer.Code's WindowsAgentController reads and sets.</summary>
        [XmlIgnore]
        [JsonIgnore]
        public global::TalleRex.EnterpriseServer.Base.WindowsAgent.UserlessKeyLifetime? Lifetime
        {
            get => (global::TalleRex.EnterpriseServer.Base.WindowsAgent.UserlessKeyLifetime)UserlessKeyLifetime;
            set => UserlessKeyLifetime = (int)(value ?? global::TalleRex.EnterpriseServer.Base.WindowsAgent.UserlessKeyLifetime.TwoDays);
        }
    }
}
