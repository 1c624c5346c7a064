using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using System;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Document protection contract.
    /// </summary>
    public interface IAzureInformationProtectionController
    {
        /// <summary>
        /// Added AIP label to document and protect it
        /// </summary>
        /// <param name="document">binary document</param>
        /// <param name="labelId">AIP label id</param>
        /// <param name="customPermissions">custom user premissions</param>
        /// <param name="fileExtension">file exstension</param>
        /// <returns></returns>
        byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension);
    }
}
