/*
 * Describes a response group workflow: identity and numbers, flags, language, managers, time zone,
 * hold music, and the call actions for the default case, for outside business hours and for
 * holidays.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsWorkflow
    {
        public string IdentityName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayNumber { get; set; }
        public string PrimaryUri { get; set; }
        public bool Active { get; set; }
        public bool Anonymous { get; set; }
        public bool EnabledForFederation { get; set; }
        public string Language { get; set; }
        public string LineUri { get; set; }
        public List<string> Managers { get; set; }
        public string TimeZone { get; set; }
        public RgsAudioFile CustomMusicOnHoldFile { get; set; }
        public RgsCallAction DefaultAction { get; set; }
        public RgsHoursOfBusiness BusinessHours { get; set; }
        public RgsCallAction NonBusinessHoursAction { get; set; }
        /// <summary>
        /// HolidaySetName is a separate string from HolidaySetList, and nothing in this class keeps
        /// the two consistent.
        /// </summary>
        public string HolidaySetName { get; set; }
        public List<RgsHolidaySet> HolidaySetList { get; set; }
        public RgsCallAction HolidayAction { get; set; }
    }
}
