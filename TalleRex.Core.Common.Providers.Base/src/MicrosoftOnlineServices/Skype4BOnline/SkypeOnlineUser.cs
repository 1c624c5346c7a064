/*
 * Extends LyncUser with Skype for Business Online fields: object id, enterprise voice flag and the
 * names of the voice, mobility, conferencing, dial plan and external access policies, all marked
 * PsObjectProperty, plus the user's plan.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    [AutoDataContract]
    public class SkypeOnlineUser : LyncUser
    {
        public SkypeOnlineUser()
        {
            // A new user starts with a default plan object, so UserPlan is not null until a setter
            // replaces it.
            UserPlan = new SkypeOnlineUserPlan();
        }

        [PsObjectProperty]
        public Guid ObjectId { get; set; }

        [PsObjectProperty]
        public bool EnterpriseVoiceEnabled { get; set; }

        [PsObjectProperty]
        public string VoicePolicy { get; set; }

        [PsObjectProperty]
        public string MobilityPolicy { get; set; }

        [PsObjectProperty]
        public string ConferencingPolicy { get; set; }

        [PsObjectProperty]
        public string DialPlan { get; set; }

        [PsObjectProperty]
        public string ExternalAccessPolicy { get; set; }

        /// <summary>
        /// Unlike the policy fields above, this property has no PsObjectProperty mark.
        /// </summary>
        public SkypeOnlineUserPlan UserPlan { get; set; }
    }
}
