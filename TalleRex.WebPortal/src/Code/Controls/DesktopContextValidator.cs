/*
 * Lets a page decide validity through an event: DesktopContextValidator raises EvaluatingContext
 * with a fresh DesktopValidationEventArgs and returns the ContextIsValid value a handler leaves on
 * it.
 */
using System;
using System.Web.UI.WebControls;

namespace TalleRex.WebPortal.Code.Controls
{
    public class DesktopValidationEventArgs : EventArgs
    {
        private bool contextIsValid;

        public bool ContextIsValid
        {
            get { return this.contextIsValid; }
            set { this.contextIsValid = value; }
        }
    }

    public class DesktopContextValidator : CustomValidator
    {
        public event EventHandler<DesktopValidationEventArgs> EvaluatingContext;

        /// <summary>
        /// Always true, so no associated-control properties are checked before validation runs.
        /// </summary>
        protected override bool ControlPropertiesValid()
        {
            return true;
        }

        protected override bool EvaluateIsValid()
        {
            var e = new DesktopValidationEventArgs();
            if (this.EvaluatingContext != null)
            {
                this.EvaluatingContext(this, e);
                // Every attached handler receives the same args object, so the last one to set
                // ContextIsValid decides; a handler that sets nothing leaves the default false.
                return e.ContextIsValid;
            }
            else
            {
                return true;
            }
        }
    }
}
