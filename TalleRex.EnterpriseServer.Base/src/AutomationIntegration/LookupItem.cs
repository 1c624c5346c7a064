/*
 * Pairs an identifier of any type T with a display name.
 */
namespace TalleRex.EnterpriseServer.Base.AutomationIntegration
{
    public class LookupItem<T>
    {
        public T Id { get; set; }
        public string Name { get; set; }
    }
}
