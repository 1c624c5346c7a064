namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce
{
    /// <summary>
    /// Payment notification types
    /// </summary>
    public enum PaymentNotificationType
    {
        /// <summary>
        /// Successful payment
        /// </summary>
        Success = 0,

        /// <summary>
        /// Failed payment
        /// </summary>
        Falure = 1,

        /// <summary>
        /// Suspended package
        /// </summary>
        PackageSuspended = 2,

        /// <summary>
        /// Not paid invoices only
        /// </summary>
        InvoicesOnly = 3
    }
}
