/*
 * Pairs a service plan identifier with its capability status, both kept as plain strings.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AssignedServicePlan
    {
        public string ServicePlanId { get; set; }
        public string CapabilityStatus { get; set; }
    }
}
