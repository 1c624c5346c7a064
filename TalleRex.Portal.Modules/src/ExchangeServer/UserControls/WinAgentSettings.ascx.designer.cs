namespace TalleRex.Portal.ExchangeServer.UserControls {
    
    
    public partial class WinAgentSettings {
        
        /// <summary>
        /// messageBox control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        
        /// <summary>
        /// tableSettings control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable tableSettings;
        
        /// <summary>
        /// btnAddItem control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddItem;
    }
}
