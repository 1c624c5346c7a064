/*
 * Wraps enterprise-server calls for Azure rate-card meters, their rates and the rate cards, in a
 * shape suited to paged data binding, and also offers hardcoded sample meters and rates. The paged
 * list call stores its whole result in _meters. The count method then reads RecordsCount from that
 * stored result without calling the service again. The list method must therefore run first on the
 * same instance: until it does, _meters is null and the count call throws. The rate and rate-card
 * calls are independent of that state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.Portal
{
	public class AzureHelper
	{
		/// <summary>
		/// Keeps the last paged result so the count method can answer from it without a second
		/// service call.
		/// </summary>
		private MetersPaged _meters;

		public Meter[] GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
		{
			// Zero is read as no page limit and becomes int.MaxValue, so the service is asked for
			// every row from startRowIndex onward.
			if (maximumRows == 0)
				maximumRows = int.MaxValue;
			_meters = ES.Services.MicrosoftOnline.GetAzureRateCadrMetersPaged(filterColumn, filterValue, filterAdditionalExpression, maximumRows, startRowIndex, sortColumn);
			return _meters.Meters;
		}

		/// <summary>
		/// Builds a new in-memory sample on every get, with ten meters whose entries 6 to 10 repeat
		/// entries 1 to 5 under new ids. RecordsCount is set to 15, which is not the array length
		/// of ten. EffectiveDate and AddingTime take the clock time at the moment of the get.
		/// </summary>
		public static MetersPaged FakeMeters
        {
			get
            {
				return new MetersPaged
                {
					Meters = new Meter[]
                    {
						new Meter
                        {
							Id = 1,
							RatesCount = 1,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Premium Elastic DTU Pack",
							FirstPrice = 0.35003,
							EffectiveDate = DateTime.Now,
							ResourceId = "07f2cec5-9b8a-4e61-908c-b595b9751668",
							Region = "IN Central",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 2,
							RatesCount = 5,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Standard S2 Secondary Database Days",
							FirstPrice = 1.8462,
							EffectiveDate = DateTime.Now,
							ResourceId = "9a17738c-a44d-4b21-9933-a0d9f641bd79",
							Region = "CA Central",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 3,
							RatesCount = 6,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Premium Elastic DTU Pack",
							FirstPrice = 0.18598,
							EffectiveDate = DateTime.Now,
							ResourceId = "acc6e3ce-2e13-4b31-8c10-6cbea9cdcea8",
							Region = "BR South",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 4,
							RatesCount = 1,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Standard S0 Database Days",
							FirstPrice = 0.452455,
							EffectiveDate = DateTime.Now,
							ResourceId = "2638e2d5-1b48-4d70-babb-b3532f83033b",
							Region = "CA East",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 5,
							RatesCount = 1,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Basic Elastic Database Existence",
							FirstPrice = 0.015045,
							EffectiveDate = DateTime.Now,
							ResourceId = "03a406f1-fcdd-4662-932c-91652842e835",
							Region = "CA East",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 6,
							RatesCount = 1,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Premium Elastic DTU Pack",
							FirstPrice = 0.35003,
							EffectiveDate = DateTime.Now,
							ResourceId = "07f2cec5-9b8a-4e61-908c-b595b9751668",
							Region = "IN Central",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 7,
							RatesCount = 5,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Standard S2 Secondary Database Days",
							FirstPrice = 1.8462,
							EffectiveDate = DateTime.Now,
							ResourceId = "9a17738c-a44d-4b21-9933-a0d9f641bd79",
							Region = "CA Central",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 8,
							RatesCount = 6,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Premium Elastic DTU Pack",
							FirstPrice = 0.18598,
							EffectiveDate = DateTime.Now,
							ResourceId = "acc6e3ce-2e13-4b31-8c10-6cbea9cdcea8",
							Region = "BR South",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 9,
							RatesCount = 1,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Standard S0 Database Days",
							FirstPrice = 0.452455,
							EffectiveDate = DateTime.Now,
							ResourceId = "2638e2d5-1b48-4d70-babb-b3532f83033b",
							Region = "CA East",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        },
						new Meter
                        {
							Id = 10,
							RatesCount = 1,
							Category = "Data Services",
							Subcategory = "SQL Database",
							Name = "Basic Elastic Database Existence",
							FirstPrice = 0.015045,
							EffectiveDate = DateTime.Now,
							ResourceId = "03a406f1-fcdd-4662-932c-91652842e835",
							Region = "CA East",
							AddingTime = DateTime.Now,
							Unit = "Days"
                        }
                    },
					RecordsCount = 15
                };
            }
        }

		/// <summary>
		/// Returns RecordsCount from the result stored by the last GetAzureRateCadrMetersPaged
		/// call. The three filter arguments are not read, so the count reflects whatever filter
		/// that earlier call used.
		/// </summary>
		public int GetAzureRateCadrMetersPagedCount(string filterColumn, string filterValue, string filterAdditionalExpression)
		{
			return _meters.RecordsCount;
		}

		/// <summary>
		/// Passes the meter id straight to the service and returns its rates as given, with nothing
		/// cached in this instance.
		/// </summary>
		public Rate[] GetAzureRateCardMeteRates(long meterId)
		{
			return ES.Services.MicrosoftOnline.GetAzureRateCardMeteRates(meterId);
		}

		/// <summary>
		/// Returns a new six-element array on each get, ordered by ascending MinimumValue from 0 to
		/// 5120000. Price stays at 0.1207 through MinimumValue 512000, then drops to 0.10863 at
		/// 1024000 and to 0.089335 at 5120000.
		/// </summary>
		public static Rate[] FakeRates
		{
			get
			{
				return new Rate[]
				{
					new Rate
					{
						MinimumValue = 0,
						Price = 0.1207
					},
					new Rate
					{
						MinimumValue = 1024,
						Price = 0.1207
					},
					new Rate
					{
						MinimumValue = 51200,
						Price = 0.1207
					},
					new Rate
					{
						MinimumValue = 512000,
						Price = 0.1207
					},
					new Rate
					{
						MinimumValue = 1024000,
						Price = 0.10863
					},
					new Rate
					{
						MinimumValue = 5120000,
						Price = 0.089335
					}
				};
			}
		}

		/// <summary>
		/// Static and stateless, unlike the meter methods: it returns the service's rate cards
		/// exactly as received.
		/// </summary>
		public static RateCard[] GetRateCards()
		{
			return ES.Services.MicrosoftOnline.GetAzureRateCards();
		}
	}
}
