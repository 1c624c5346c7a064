using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.WebServices
{
[TalleRex.Core.Web.SecurityPolicy("CommonPolicy")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
[System.ComponentModel.DesignerCategoryAttribute("")]
[System.ComponentModel.ToolboxItem(false)]
[RoutePrefix("esRegionalData")]
public class esRegionalDataController : ApiController
{
    private esRegionalData _service = new esRegionalData();

    [HttpGet]
    [Route("GetAllCountries")]
    public List<TalleRex.EnterpriseServer.Country> GetAllCountries()
    {
        return _service.GetAllCountries();
    }

    [HttpGet]
    [Route("GetStatesByCountryId/{countryId}")]
    public List<TalleRex.EnterpriseServer.State> GetStatesByCountryId(Int32 countryId)
    {
        return _service.GetStatesByCountryId(countryId);
    }

    [HttpPost]
    [Route("GetStatesByCountryCode")]
    public List<TalleRex.EnterpriseServer.State> GetStatesByCountryCode([FromBody]string countryCode)
    {
        return _service.GetStatesByCountryCode(countryCode);
    }

    [HttpGet]
    [Route("GetDefaultCountry")]
    public String GetDefaultCountry()
    {
        return _service.GetDefaultCountry();
    }
}
}
