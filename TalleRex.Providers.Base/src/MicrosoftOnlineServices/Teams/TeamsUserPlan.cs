/*
 * Teams plan settings whose policy names are derived from boolean switches. Each name is an
 * underscore followed by one digit per switch. IsEqual compares only the five switches and ignores
 * ids, name, type and the default flag.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Teams
{
    [DataContract]
    [AutoDataContract]
    public class TeamsUserPlan
    {
        [DataMember]
        public int PlanId { get; set; }

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public string PlanName { get; set; }

        [DataMember]
        public int PlanType { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        #region Mobility policy

        [DataMember]
        public bool EnableOutsideVoice { get; set; }

        [DataMember]
        public bool EnableMobility { get; set; }

        /// <summary>
        /// Outside voice comes first and mobility second, so true and false give "_10".
        /// </summary>
        [DataMember]
        public string MobilityPolicyName => GetPlanName(EnableOutsideVoice, EnableMobility);

        #endregion

        #region Conferencing policy

        [DataMember]
        public bool AllowIPVideo { get; set; }

        /// <summary>
        /// There is one switch here, so the name is "_1" or "_0".
        /// </summary>
        [DataMember]
        public string ConferencingPolicyName => GetPlanName(AllowIPVideo);

        #endregion

        #region External access policy

        [DataMember]
        public bool EnableFederationAccess { get; set; }

        [DataMember]
        public bool EnableOutsideAccess { get; set; }

        [DataMember]
        public string ExternalAccessPolicyName => GetPlanName(EnableFederationAccess, EnableOutsideAccess);

        #endregion

        /// <summary>
        /// Starts from "_" and appends "1" or "0" for each argument in order, so argument order
        /// fixes the name; with no arguments the result is "_".
        /// </summary>
        private static string GetPlanName(params bool[] enables)
        {
            var name = "_";
            foreach (var enable in enables)
                name += enable ? "1" : "0";

            return name;
        }

        /// <summary>
        /// Plans that differ in PlanId or PlanName but share the same five switches count as equal,
        /// since those switches alone decide the derived policy names.
        /// </summary>
        public bool IsEqual(TeamsUserPlan plan2)
        {
            var plan1 = this;
            return
                plan1.EnableOutsideVoice == plan2.EnableOutsideVoice &&
                plan1.EnableMobility == plan2.EnableMobility &&
                plan1.AllowIPVideo == plan2.AllowIPVideo &&
                plan1.EnableFederationAccess == plan2.EnableFederationAccess &&
                plan1.EnableOutsideAccess == plan2.EnableOutsideAccess;
        }
    }
}
