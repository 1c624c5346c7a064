using System.Runtime.Serialization;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// One tier's share of a consumed quantity, with cost and margin derived from the tier's rate.
    /// </summary>
    [AutoDataContract]
    public class BillableItem : RateWithMaxValue
    {
        [DataMember]
        public double BillableValue { get; set; }

        /// <summary>
        /// BillableValue 50 at Price 2 gives 100. Margin at 10 percent is 10, and ExternalPrice is
        /// 110.
        /// </summary>
        [DataMember]
        public double ExternalCost => BillableValue * Price;

        [DataMember]
        public double Margin => ExternalCost * (MarginPercent / 100);

        [DataMember]
        public double ExternalPrice => ExternalCost + Margin;

        // The billed quantity of a partner invoice line (EsMapper.ToConsumedReportItem).
        public double Quantity { get; set; }
    }
}
