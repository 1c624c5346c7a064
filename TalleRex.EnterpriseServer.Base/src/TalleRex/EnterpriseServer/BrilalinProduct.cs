/*
 * Holds a catalog product: its own family, category, plan, image and cost fields, the Chargify
 * Product fields under their lowercase names, and a list of price options. GetBase turns the
 * product and one chosen price into a Chargify Product, so each price yields a separate Product.
 */
using TalleRex.Providers.Chargify.Entities;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    public class BrilalinProduct
    {

        public int FamilyId { get; set; }

        public int? CategoryId { get; set; }

        public int? PlanId { get; set; }

        public int? ImageId { get; set; }
        public string ImageUrl { get; set; }

        public decimal? Cost { get; set; } 

        #region Product Properties

        public string accounting_code { get; set; }

        public bool auto_create_signup_page { get; set; }

        public string description { get; set; }

        public int? expiration_interval { get; set; }

        public IntervalUnit? expiration_interval_unit { get; set; }

        public string handle { get; set; }

        public bool initial_charge_after_trial { get; set; }

        public int? initial_charge_in_cents { get; set; }

        public string name { get; set; }

        public bool request_billing_address { get; set; }

        public bool request_credit_card { get; set; }

        public bool require_billing_address { get; set; }

        public bool require_credit_card { get; set; }

        public string return_params { get; set; }

        public string return_url { get; set; }

        public bool taxable { get; set; }

        public int? trial_interval { get; set; }

        public IntervalUnit? trial_interval_unit { get; set; }

        public int? trial_price_in_cents { get; set; }

        public TrialType? trial_type { get; set; }

        public string update_return_url { get; set; }

        #endregion
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<BrilalinProductPrice> Prices { get; set; } = new List<BrilalinProductPrice>();
        public int? ComponentId { get; set; }

        /// <summary>
        /// Each Product property is filled from the same-named property here, or failing that from
        /// the price; names found on neither keep their default. The price must not be null, since
        /// its IntervalName is read at the end.
        /// </summary>
        public Product GetBase(BrilalinProductPrice price) {
            var result = new Product();
            foreach (var p in typeof(Product).GetProperties()) {
                var prop1 = typeof(BrilalinProduct).GetProperty(p.Name);
                // A name present here wins over the price's property of the same name.
                if (prop1 != null) {
                    p.SetValue(result, prop1.GetValue(this));
                }
                else {
                    var prop2 = typeof(BrilalinProductPrice).GetProperty(p.Name);
                    if (prop2 != null)
                        p.SetValue(result, prop2.GetValue(price));
                }
            }
            // Example: name "Hosting" with IntervalName "Monthly" becomes "Hosting (Monthly)".
            result.name = $"{result.name} ({price.IntervalName})";
            return result;
        }
    }
}
