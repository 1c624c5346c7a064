/*
 * Looks up the states of one country, keyed either by its numeric id or by its country code. The
 * key goes to the matching data provider query, and the rows that come back are mapped into State
 * objects and returned as a list.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;


namespace TalleRex.EnterpriseServer.Code.RegionalData;

public class StatesController : IStatesController
{
    private readonly IDataProvider _dataProvider;

    public StatesController(IDataProvider dataProvider)
    {
        _dataProvider = dataProvider;
    }


    public List<State> GetStatesByCountryId(int countryId) =>
        ObjectUtils.CreateListFromDataReader<State>(_dataProvider.GetStatesByCountryId(countryId)).ToList();

    public List<State> GetStatesByCountryCode(string countryCode) =>
        ObjectUtils.CreateListFromDataReader<State>(_dataProvider.GetStatesByCountryCode(countryCode)).ToList();
}
