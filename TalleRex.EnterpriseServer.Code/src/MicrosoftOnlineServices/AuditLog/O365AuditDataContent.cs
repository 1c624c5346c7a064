/*
 * Plain property holders for Office 365 audit content: a license assignment, a license change, and
 * a service-plan change, each keyed by its fields.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AuditLog
{
    public class O365AssignLicenseAuditContent
    {
        public Guid SkuId { get; set; }

        public string Name { get; set; }

        public string OfferId { get; set; }
    }

    public class O365ChangeLicenseAuditContent
    {
        public Guid SkuId { get; set; }

        public string OfferName { get; set; }
    }

    public class O365ChangeServicePlansAuditContent
    {
        /// <summary>
        /// All service plans are carried together in one string, not as a collection.
        /// </summary>
        public string ServicePlans { get; set; }
    }
}
