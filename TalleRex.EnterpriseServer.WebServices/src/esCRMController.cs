using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using TalleRex.Providers.ResultObjects;
using System.ComponentModel;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.WebServices
{
[DesignerCategory("")]
[TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
[ToolboxItem(false)]
[RoutePrefix("esCRM")]
[DebuggerStepThrough]
[GeneratedCode("TalleRex", "2.0.0.2586")]
public class esCRMController : ApiController
{
    private TalleRex.EnterpriseServer.esCRM _service = new TalleRex.EnterpriseServer.esCRM();

    [FromBody]
    public class CreateOrganizationArgs
    {
        public int organizationId;
        public string baseCurrencyCode { get; set; }
        public string baseCurrencyName { get; set; }
        public string baseCurrencySymbol { get; set; }
        public string regionName { get; set; }
        public int userId;
        public string collation { get; set; }
        public int baseLanguageCode;
    }

    [Route("CreateOrganization")]
    [HttpPost]
    [MethodAccess("SpaceExchangeServer", "CRMOrganizationDetails", RoleAccessType.Reseller)]
	public OrganizationResult CreateOrganization([FromBody]CreateOrganizationArgs body)
	{
        return _service.CreateOrganization(body.organizationId, body.baseCurrencyCode, body.baseCurrencyName, body.baseCurrencySymbol, body.regionName, body.userId, body.collation, body.baseLanguageCode);
	}

    [Route("GetCollation/{packageId}")]
    [HttpGet]
    [MethodAccess("SpaceExchangeServer", "CRMOrganizationDetails", RoleAccessType.User)]
	public StringArrayResultObject GetCollation(int packageId)
	{
        return _service.GetCollation(packageId);
	}

    [Route("GetCollationByServiceId/{serviceId}")]
    [HttpGet]
    [MethodAccess("SpaceExchangeServer", "CRMOrganizationDetails", RoleAccessType.User)]
	public StringArrayResultObject GetCollationByServiceId(int serviceId)
	{
        return _service.GetCollationByServiceId(serviceId);
	}

    [Route("GetCurrency/{packageId}")]
    [HttpGet]
	public CurrencyArrayResultObject GetCurrency(int packageId)
	{
        return _service.GetCurrency(packageId);
	}

    [Route("GetCurrencyByServiceId/{serviceId}")]
    [HttpGet]
	public CurrencyArrayResultObject GetCurrencyByServiceId(int serviceId)
	{
        return _service.GetCurrencyByServiceId(serviceId);
	}

    [Route("DeleteCRMOrganization/{organizationId}")]
    [HttpDelete]
    [MethodAccess("SpaceExchangeServer", "CRMOrganizationDetails", RoleAccessType.Admin)]
	public ResultObject DeleteCRMOrganization(int organizationId)
	{
        return _service.DeleteCRMOrganization(organizationId);
	}

    [FromBody]
    public class GetCRMUsersPagedArgs
    {
        public int itemId;
        public string sortColumn { get; set; }
        public string sortDirection { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public int startRow;
        public int maximumRows;
    }

    [Route("GetCRMUsersPaged")]
    [HttpPost]
	public OrganizationUsersPagedResult GetCRMUsersPaged([FromBody]GetCRMUsersPagedArgs body)
	{
        return _service.GetCRMUsersPaged(body.itemId, body.sortColumn, body.sortDirection, body.name, body.email, body.startRow, body.maximumRows);
	}

    [FromBody]
    public class GetCRMUserCountArgs
    {
        public int itemId;
        public string name { get; set; }
        public string email { get; set; }
        public int CALType;
    }

    [Route("GetCRMUserCount")]
    [HttpPost]
	public IntResult GetCRMUserCount([FromBody]GetCRMUserCountArgs body)
	{
        return _service.GetCRMUserCount(body.itemId, body.name, body.email, body.CALType);
	}

    [FromBody]
    public class CreateCRMUserArgs
    {
        public TalleRex.Providers.HostedSolution.OrganizationUser user;
        public int packageId;
        public int itemId;
        public Guid businessUnitOrgId;
        public int CALType;
    }

    [Route("CreateCRMUser")]
    [HttpPost]
    [MethodAccess("SpaceExchangeServer", "CRMUsers", RoleAccessType.Reseller)]
	public UserResult CreateCRMUser([FromBody]CreateCRMUserArgs body)
	{
        return _service.CreateCRMUser(body.user, body.packageId, body.itemId, body.businessUnitOrgId, body.CALType);
	}

    [Route("GetBusinessUnits/{itemId}/{packageId}")]
    [HttpGet]
	public CRMBusinessUnitsResult GetBusinessUnits(int itemId, int packageId)
	{
        return _service.GetBusinessUnits(itemId, packageId);
	}

    [Route("GetCrmRoles/{itemId}/{accountId}/{packageId}")]
    [HttpGet]
	public CrmRolesResult GetCrmRoles(int itemId, int accountId, int packageId)
	{
        return _service.GetCrmRoles(itemId, accountId, packageId);
	}

    [FromBody]
    public class SetUserRolesArgs
    {
        public int itemId;
        public int accountId;
        public int packageId;
        public Guid[] roles { get; set; }
    }

    [Route("SetUserRoles")]
    [HttpPost]
    [MethodAccess("SpaceExchangeServer", "CRMUsers", RoleAccessType.Reseller)]
	public TalleRex.Providers.Common.ResultObject SetUserRoles([FromBody]SetUserRolesArgs body)
	{
        return _service.SetUserRoles(body.itemId, body.accountId, body.packageId, body.roles);
	}

    [FromBody]
    public class SetUserCALTypeArgs
    {
        public int itemId;
        public int accountId;
        public int packageId;
        public int CALType;
    }

    [Route("SetUserCALType")]
    [HttpPost]
    [MethodAccess("SpaceExchangeServer", "CRMUsers", RoleAccessType.Reseller)]
	public ResultObject SetUserCALType([FromBody]SetUserCALTypeArgs body)
	{
        return _service.SetUserCALType(body.itemId, body.accountId, body.packageId, body.CALType);
	}

    [Route("ChangeUserState/{itemId}/{accountId}/{disable}")]
    [HttpPatch]
    [MethodAccess("SpaceExchangeServer", "CRMUsers", RoleAccessType.Reseller)]
	public ResultObject ChangeUserState(int itemId, int accountId, bool disable)
	{
        return _service.ChangeUserState(itemId, accountId, disable);
	}

    [Route("GetCrmUser/{itemId}/{accountId}")]
    [HttpGet]
    [MethodAccess("SpaceExchangeServer", "CRMUsers", RoleAccessType.User)]
	public CrmUserResult GetCrmUser(int itemId, int accountId)
	{
        return _service.GetCrmUser(itemId, accountId);
	}

    [Route("SetMaxDBSize/{itemId}/{packageId}/{maxSize}")]
    [HttpPatch]
	public ResultObject SetMaxDBSize(int itemId, int packageId, long maxSize)
	{
        return _service.SetMaxDBSize(itemId, packageId, maxSize);
	}

    [Route("GetDBSize/{itemId}/{packageId}")]
    [HttpGet]
	public long GetDBSize(int itemId, int packageId)
	{
        return _service.GetDBSize(itemId, packageId);
	}

    [Route("GetMaxDBSize/{itemId}/{packageId}")]
    [HttpGet]
	public long GetMaxDBSize(int itemId, int packageId)
	{
        return _service.GetMaxDBSize(itemId, packageId);
	}

    [Route("GetInstalledLanguagePacks/{packageId}")]
    [HttpGet]
	public int[] GetInstalledLanguagePacks(int packageId)
	{
        return _service.GetInstalledLanguagePacks(packageId);
	}

    [Route("GetInstalledLanguagePacksByServiceId/{serviceId}")]
    [HttpGet]
	public int[] GetInstalledLanguagePacksByServiceId(int serviceId)
	{
        return _service.GetInstalledLanguagePacksByServiceId(serviceId);
	}}
}
