namespace TalleRex.Portal.QuotasReport {
    
    
    /// <summary>
    /// Element SendCustomersQuotasReport.
    /// </summary>
    /// <remarks>
    /// Auto-generated element.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    public partial class SendCustomersQuotasReport {
        
        /// <summary>
        /// asyncTasks Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;
        
        /// <summary>
        /// updPanel Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel updPanel;
        
        /// <summary>
        /// panelSendNow Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel panelSendNow;
        
        /// <summary>
        /// lblMail Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblMail;
        
        /// <summary>
        /// txtMail Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtMail;
        
        /// <summary>
        /// RequiredEmailValidator Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredEmailValidator;
        
        /// <summary>
        /// btnSendNow Element.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSendNow;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox PortalMessages;
    }
}
