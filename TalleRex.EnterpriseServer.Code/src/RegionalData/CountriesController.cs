/*
 * Reads every country row from the data provider and maps each row into a Country object,
 * returning them as a list; the provider comes in once through the constructor and is reused on
 * each call.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;


namespace TalleRex.EnterpriseServer.Code.RegionalData;

public class CountriesController : ICountriesController
{

    private readonly IDataProvider _dataProvider;

    public CountriesController(IDataProvider dataProvider)
    {
        _dataProvider = dataProvider;
    }


    public List<Country> GetAllCountries()
    {
        return ObjectUtils.CreateListFromDataReader<Country>(_dataProvider.GetAllCountries()).ToList();
    }
}
