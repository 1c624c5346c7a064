/*
 * Reads Office 365 offers from every worksheet of an Excel file and uses each sheet name as a
 * price currency. Each data row yields an offer with one price. Rows sharing an OfferId are
 * merged, so one offer collects its prices from all sheets.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Extensions;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using O365OfferPrice = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OfferPrice;

namespace TalleRex.Portal.Code.Helpers.O365
{
    public class O365OfferReader
    {
        private string path;

        public O365OfferReader(string path)
        {
            this.path = path;
        }

        public IEnumerable<O365Offer> GetData()
        {
            var lst = new List<O365Offer>();

            var excelData = new ExcelData(path);
            var sheetNames = excelData.GetWorksheetNames();

            foreach (var sheet in sheetNames)
            {
                var data = excelData.GetData(sheet, false).ToList();

                // If column 3 of the first row is blank, the first three rows are skipped;
                // otherwise only one.
                data = data.First()[3].ToString().IsNullOrWhiteSpace() ? data.Skip(3).ToList() : data.Skip(1).ToList();

                foreach (DataRow r in data)
                {
                    // Any row that throws, such as one with an unknown agreement type or a
                    // non-numeric price, is skipped silently.
                    try
                    {
                        // Columns used: 3 is the display name, 4 the trimmed offer id, 5 the
                        // agreement type name, 9 the list price and 10 the ERP price.
                        var offer = new O365Offer
                        {
                            DisplayName = r[3].ToString(),
                            OfferId = r[4].ToString().Trim(),
                            LicenseAgreementType = (O365AgreementType)(System.Enum.Parse(typeof(O365AgreementType), r[5].ToString()))
                         };

                        // The offer URL combines a fixed path segment with the offer id.
                        offer.OfferUrl = $"/{"3c95518e-8c37-41e3-9627-0ca339200f53"}/offers/{offer.OfferId}";

                        var price = new O365OfferPrice
                        {
                            Currency = sheet,
                            OfferId = offer.OfferId,
                            ListPrice = double.Parse(r[9].ToString()),
                            ErpPrice = double.Parse(r[10].ToString())
                        };

                        offer.Prices.Add(price);

                        // The first row with a given OfferId keeps its name and agreement type,
                        // and later rows only add their price. For example, the same id on sheets
                        // USD and EUR gives one offer with two prices.
                        var o = lst.FirstOrDefault(x => x.OfferId == offer.OfferId);
                        if(o == null)
                        {
                            lst.Add(offer);
                        }
                        else
                        {
                            o.Prices.Add(price);
                        }
                    }
                    catch
                    {

                    }
                }                
            }

            return lst;
        }
    }
}
