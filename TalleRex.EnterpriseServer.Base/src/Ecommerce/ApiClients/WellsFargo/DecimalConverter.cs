using System;
using System.Globalization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>
    /// The JSON converter WellsFargoRestApiCaller serializes its requests with: an amount goes out as a number with
    /// two decimals (ACHPayment.PaymentAmount is money), e.g. 12.5m as 12.50. Reading is left to the default.
    /// </summary>
    public class DecimalConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(decimal) || objectType == typeof(decimal?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteRawValue(Math.Round((decimal)value, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
