/*
 * Declares one parameterless call that returns a List<Country>.
 */
using TalleRex.EnterpriseServer.Base.RegionalData;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.RegionalData
{
    public interface ICountriesController
    {
        List<Country> GetAllCountries();
    }
}
