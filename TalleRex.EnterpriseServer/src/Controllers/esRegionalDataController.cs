/*
 * Serves read-only regional lookups over HTTP: the full country list, a country's states by
 * numeric id or by code, and the system's default country. Each action hands its argument to one
 * injected controller and returns that controller's result unchanged. The class carries
 * AllowAnonymous, so no action needs an authenticated caller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.RegionalData;
using TalleRex.EnterpriseServer.Code.System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// AllowAnonymous at class level turns off authentication for every action below, including any
    /// added later.
    /// </summary>
    [AllowAnonymous]
    [Route("[controller]/[action]")]
    public class esRegionalDataController : ControllerBase
    {
        /// <summary>
        /// Each lookup goes to one of these three: countries, states, and the system setting for
        /// the default country.
        /// </summary>
        private readonly ICountriesController _countriesController;
        private readonly IStatesController _statesController;
        private readonly ISystemController _systemController;

        public esRegionalDataController(ICountriesController countriesController,
            IStatesController statesController,
            ISystemController systemController
            )
        {
            _countriesController = countriesController;
            _statesController = statesController;
            _systemController = systemController;
        }

        [HttpPost]
        [AnonymousAccess]
        [AiExposed]
        public List<Country> GetAllCountries()
        {
            return _countriesController.GetAllCountries();
        }

        [HttpPost]
        [AnonymousAccess]
        [AiExposed]
        public List<State> GetStatesByCountryId(int countryId)
        {
            // Looks up by numeric id; GetStatesByCountryCode below does the same lookup by country
            // code.
            return _statesController.GetStatesByCountryId(countryId);
        }

        [HttpPost]
        [AnonymousAccess]
        [AiExposed]
        public List<State> GetStatesByCountryCode(string countryCode)
        {
            return _statesController.GetStatesByCountryCode(countryCode);
        }

        [HttpPost]
        [AnonymousAccess]
        [AiExposed]
        public string GetDefaultCountry()
        {
            // Returns the default country as a plain string from the system controller, not as a
            // Country object.
            return _systemController.GetDefaultCountry();
        }
    }
}
