namespace TalleRex.Providers.CRM.WebServices
{
    using TalleRex.Providers.CRM;
    using TalleRex.Core.Web;
    using System;
    using System.Web.Http;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.ResultObjects;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefixAttribute("CRM")]
    public class CRMController : ApiController
    {
        CRM _service = new CRM();
        
        [HttpPost]
		[Route("CreateOrganization")]
        public TalleRex.Providers.Common.OrganizationResult CreateOrganization([FromBody] CreateOrganizationArgs body)
        {
            return this._service.CreateOrganization(body.organizationId, body.organizationUniqueName, body.organizationFriendlyName, body.baseLanguageCode, body.ou, body.baseCurrencyCode, body.baseCurrencyName, body.baseCurrencySymbol, body.initialUserDomainName, body.initialUserFirstName, body.initialUserLastName, body.initialUserPrimaryEmail, body.organizationCollation, body.maxSize);
        }
        
        [HttpGet]
		[Route("GetSupportedCollationNames")]
        public string[] GetSupportedCollationNames()
        {
            return this._service.GetSupportedCollationNames();
        }
        
        [HttpGet]
		[Route("GetCurrencyList")]
        public TalleRex.Providers.HostedSolution.Currency[] GetCurrencyList()
        {
            return this._service.GetCurrencyList();
        }
        
        [HttpGet]
		[Route("GetInstalledLanguagePacks")]
        public int[] GetInstalledLanguagePacks()
        {
            return this._service.GetInstalledLanguagePacks();
        }
        
        [HttpDelete]
		[Route("DeleteOrganization/{orgId}")]
        public TalleRex.Providers.Common.ResultObject DeleteOrganization(System.Guid orgId)
        {
			return this._service.DeleteOrganization(orgId);
        }
        

        [HttpPost]
		[Route("CreateCRMUser")]
        public UserResult CreateCRMUser([FromBody] CreateCRMUserArgs body)
        {
            return this._service.CreateCRMUser(body.user, body.orgName, body.organizationId, body.baseUnitId, body.CALType);
        }
        
        [HttpGet]
		[Route("GetOrganizationBusinessUnits/{organizationId}/{orgName}")]
        public CRMBusinessUnitsResult GetOrganizationBusinessUnits(System.Guid organizationId, string orgName)
        {
            return this._service.GetOrganizationBusinessUnits(organizationId, orgName);
        }
        
        [HttpGet]
		[Route("GetAllCrmRoles/{orgName}/{businessUnitId}")]
        public CrmRolesResult GetAllCrmRoles(string orgName, System.Guid businessUnitId)
        {
            return this._service.GetAllCrmRoles(orgName, businessUnitId);
        }
        
        [HttpGet]
		[Route("GetCrmUserRoles/{orgName}/{userId}")]
        public CrmRolesResult GetCrmUserRoles(string orgName, System.Guid userId)
        {
            return this._service.GetCrmUserRoles(orgName, userId);
        }
        
        [HttpPost]
		[Route("SetUserRoles")]
        public ResultObject SetUserRoles([FromBody] SetUserRolesArgs body)
        {
            return this._service.SetUserRoles(body.orgName, body.userId, body.roles);
        }
        
        [HttpPatch]
		[Route("SetUserCALType/{orgName}/{userId}/{CALType}")]
        public ResultObject SetUserCALType(string orgName, System.Guid userId, int CALType)
        {
            return this._service.SetUserCALType(orgName, userId, CALType);
        }
        
        [HttpGet]
		[Route("GetCrmUserByDomainName/{domainName}/{orgName}")]
        public CrmUserResult GetCrmUserByDomainName(string domainName, string orgName)
        {
            return this._service.GetCrmUserByDomainName(domainName, orgName);
        }
        
        [HttpGet]
		[Route("GetCrmUserById/{crmUserId}/{orgName}")]
        public CrmUserResult GetCrmUserById(System.Guid crmUserId, string orgName)
        {
            return this._service.GetCrmUserById(crmUserId, orgName);
        }
        
        [HttpPatch]
		[Route("ChangeUserState/{disable}/{orgName}/{crmUserId}")]
        public ResultObject ChangeUserState(bool disable, string orgName, System.Guid crmUserId)
        {
            return this._service.ChangeUserState(disable, orgName, crmUserId);
        }
        
        [HttpGet]
		[Route("GetDBSize/{organizationId}")]
        public long GetDBSize(System.Guid organizationId)
        {
			return this._service.GetDBSize(organizationId);
        }
        
        [HttpGet]
		[Route("GetMaxDBSize/{organizationId}")]
        public long GetMaxDBSize(System.Guid organizationId)
        {
			return this._service.GetMaxDBSize(organizationId);
        }
        
        [HttpPatch]
		[Route("SetMaxDBSize/{organizationId}/{maxSize}")]
        public ResultObject SetMaxDBSize(System.Guid organizationId, long maxSize)
        {
			return this._service.SetMaxDBSize(organizationId, maxSize);
        }
        

        [FromBody]
        public class CreateOrganizationArgs
        {
            public System.Guid organizationId;
            public string organizationUniqueName { get; set; }
            public string organizationFriendlyName { get; set; }
            public int baseLanguageCode;
            public string ou { get; set; }
            public string baseCurrencyCode { get; set; }
            public string baseCurrencyName { get; set; }
            public string baseCurrencySymbol { get; set; }
            public string initialUserDomainName { get; set; }
            public string initialUserFirstName { get; set; }
            public string initialUserLastName { get; set; }
            public string initialUserPrimaryEmail { get; set; }
            public string organizationCollation { get; set; }
            public long maxSize;
        }

        [FromBody]
        public class CreateCRMUserArgs
        {
            public OrganizationUser user;
            public string orgName { get; set; }
            public System.Guid organizationId;
            public System.Guid baseUnitId;
            public int CALType;
        }

        [FromBody]
        public class SetUserRolesArgs
        {
            public string orgName { get; set; }
            public System.Guid userId;
            public System.Guid[] roles { get; set; }
        }
    }
}
