/*
 * Declares two state lookups, one by numeric country id and one by country code string. Each
 * returns a List<State>.
 */
using TalleRex.EnterpriseServer.Base.RegionalData;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.RegionalData
{
    public interface IStatesController
    {
        [GeneratedFacadeMethod(MemberKeys.Countries.GetStatesByCountryId, GenerateFacadeMethod.AuditLog, false)]
        List<State> GetStatesByCountryId(int countryId);

        /// <summary>
        /// Passes no third attribute argument, where the id-based lookup passes false.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.States.GetStatesByCountryId, GenerateFacadeMethod.AuditLog)]
        List<State> GetStatesByCountryCode(string countryCode);
    }
}
