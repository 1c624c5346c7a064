/*
 * Mutable generic key/value holder with settable Key and Value properties.
 */
namespace TalleRex.EnterpriseServer
{
    public class BrilalinKeyValuePair<T1, T2>
    {
        public T1 Key { get; set; }
        public T2 Value { get; set; }
    }        
}
