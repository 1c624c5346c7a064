/*
 * Returns every country by reading rows from the lazily resolved data provider and mapping each
 * row into a Country object.
 */
using TalleRex.EnterpriseServer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer
{
    public class CountriesController : ICountriesController
    {
        private readonly Lazy<IDataProvider> _dataProvider;

        public CountriesController(Lazy<IDataProvider> dataProvider)
        {
            _dataProvider = dataProvider;
        }

        public List<Country> GetAllCountries()
        {
            var counties = _dataProvider.Value.GetAllCountries();
            return ObjectUtils.CreateListFromDataReader<Country>(counties).ToList();
        }
    }
}
