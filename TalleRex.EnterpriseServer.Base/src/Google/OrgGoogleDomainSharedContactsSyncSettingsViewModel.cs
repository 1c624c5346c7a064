/*
 * Serializable settings model for syncing Google domain shared contacts. It holds an enable
 * switch, a location scope, a client id, secret and refresh token, a directory name, domains, a
 * notification address, and fields for an API authorization code or error.
 * GoogleDomainSharedContactsSyncAllLocations is a nullable bool, so it can be unset as well as
 * true or false, and the selected-locations list starts null.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Google
{
    [Serializable]
    public class OrgGoogleDomainSharedContactsSyncSettingsViewModel
    {
        public string PortalRedirectUrl { get; set; }

        public bool GoogleDomainSharedContactsSyncEnabled { get; set; }
        
        public bool? GoogleDomainSharedContactsSyncAllLocations { get; set; }

        public List<int> GoogleDomainSharedContactsSyncSelectedLocations { get; set; }

        public string GoogleDomainSharedContactsSyncClientId { get; set; }

        public string GoogleDomainSharedContactsSyncClientSecret { get; set; }

        public string GoogleDomainSharedContactsSyncClientRefreshToken { get; set; }

        public string GoogleDomainSharedContactsSyncClientDirectoryName { get; set; }

        public string GoogleDomainSharedContactsSyncDomains { get; set; }

        public string GoogleDomainSharedContactsSyncEmailAddressToNotify { get; set; }
        
        public string GoogleApiAuthCode { get; set; }

        public string GoogleApiError { get; set; }
        
    }
}
