/*
 * Declares one method that returns countries as a list.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer
{
    public interface ICountriesController
    {
        List<Country> GetAllCountries();
    }
}
