/*
 * Forwards a request to label and protect a document to the first Microsoft Online service found
 * for the current effective user. The class keeps no state, and the labelling itself is done by
 * the provider object that MicrosoftOnlineServicesController returns.
 */
using System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.EnterpriseServer
{
    public class AzureInformationProtectionController : Singleton<AzureInformationProtectionController>
    {
        public byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions,
            string fileExtension)
        {
            var mosServiceId = MicrosoftOnlineServiceUtils.GetFirstMsolServiceId(SecurityContext.User.EffectiveUserId);

            // An id of zero means no service was found, and the exception stops the call before
            // any provider lookup.
            if (mosServiceId == 0)
            {
                throw new ApplicationException("Microsoft Online Service is not found on Portal");
            }

            return MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).AddAipLabelAndProtectDocument(document, labelId, customPermissions, fileExtension);
        }
    }
}
