/*
 * Applies an Azure Information Protection label and protection to a document by handing it to the
 * current user's first Microsoft Online service. The controller gets that service id from the
 * security context's effective user and throws if none is found. Otherwise it delegates the byte
 * work to the service object. Each dependency is wrapped in Lazy, so it is resolved only on first
 * use.
 */
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using System;

namespace TalleRex.EnterpriseServer
{
    public class AzureInformationProtectionController : IAzureInformationProtectionController
    {
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

        public AzureInformationProtectionController(Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, Lazy<SecurityContext> securityContext, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _securityContext = securityContext;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }

        public byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension)
        {
            int firstMsolServiceId = _microsoftOnlineServiceUtils.Value.GetFirstMsolServiceId(_securityContext.Value.User.EffectiveUserId);
            // A zero id is treated as "no service", and the call stops here before any service
            // object is built.
            if (firstMsolServiceId == 0)
            {
                throw new ApplicationException("Microsoft Online Service is not found on Portal");
            }
                
            // Only the first service id is used. The document, label, permissions and extension
            // pass through as given, and the service's returned bytes go straight back to the
            // caller.
            return _microsoftOnlineServicesController.Value
                .GetMicrosoftOnlineServices(firstMsolServiceId, 0)
                .AddAipLabelAndProtectDocument(document, labelId, customPermissions, fileExtension);  
        }
    }
    
}
