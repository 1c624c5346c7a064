/*
 * Links one email address to its action group, both by id and by reference.
 */
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class EmailReceiver
    {
        #region Properties

        public int ActionGroupEntityId { get; set; }

        /// <summary>
        /// Keeps the back-reference, whose list holds this receiver, out of XML serialization.
        /// </summary>
        [XmlIgnoreAttribute]
        public ActionGroupObject ActionGroupEntity { get; set; }

        public string EmailAddress { get; set; }

        #endregion
    }
}
