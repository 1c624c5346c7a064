/*
 * Three states a circuit breaker can be in.
 */
namespace TalleRex.EnterpriseServer.Code.Scheduling
{
    public enum CircuitBreakerState
    {
        Closed,
        Open,
        HalfOpen
    }
}
