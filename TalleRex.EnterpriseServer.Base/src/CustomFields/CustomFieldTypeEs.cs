/*
 * Ten custom field slots, each valued at the number in its name; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.CustomFields
{
    public enum CustomFieldTypeEs
    {
        Custom1 = 1,
        Custom2 = 2,
        Custom3 = 3,
        Custom4 = 4,
        Custom5 = 5,
        Custom6 = 6,
        Custom7 = 7,
        Custom8 = 8,
        Custom9 = 9,
        Custom10 = 10
    }
}
