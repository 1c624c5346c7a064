/*
 * Price interval unit; the default 0 is Month, then Day 1 and Year 2.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public enum PriceIntervalUnit
    {
        Month = 0,
        Day = 1,
        Year = 2
    }
}
