/*
 * Months 1 to 12, so a value casts straight to and from DateTime.Month.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    public enum MonthCode
    {
        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12
    }
}
