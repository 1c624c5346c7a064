/*
 * Defines how SoftwareOffer rows map to CSV columns: properties map automatically under invariant
 * culture, then two columns get explicit header names.
 */
using CsvHelper.Configuration;
using TalleRex.EnterpriseServer.Base.o365;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.Mapper.Csv
{
    public sealed class SoftwareOfferCsvMap : ClassMap<SoftwareOffer>
    {
        public SoftwareOfferCsvMap()
        {
            AutoMap(CultureInfo.InvariantCulture);

            Map(m => m.ErpPrice).Name("ERP");
            Map(m => m.ProductTitle).Name("ProductTitle");
        }
    }
}
