/*
 * Declares state lookups for a country, given either by numeric id or by code.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public interface IStatesController
    {
        List<State> GetStatesByCountryId(int countryId);
        List<State> GetStatesByCountryCode(string countryCode);
    }
}
