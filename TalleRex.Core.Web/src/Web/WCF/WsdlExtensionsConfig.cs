using System;
using System.Configuration;
using System.ServiceModel.Configuration;

namespace TalleRex.Core.Web.WCF
{
    /// <summary>
    /// A configuration element for a WCF behavior extension. It exposes an optional location URI
    /// and a singleFile switch, which defaults to false.
    /// </summary>
    public class WsdlExtensionsConfig : BehaviorExtensionElement
    {
        public override Type BehaviorType => typeof (WsdlExtensions);

        /// <summary>
        /// Hands this element to the new WsdlExtensions, so the behavior can read Location and
        /// SingleFile.
        /// </summary>
        protected override object CreateBehavior() => new WsdlExtensions( this );

        /// <summary>
        /// Stays null when the attribute is not set in configuration.
        /// </summary>
        [ConfigurationProperty( "location", DefaultValue = null )]
        public Uri Location
        {
            get { return ( Uri ) this[ "location" ]; }
            set { this[ "location" ] = value; }
        }

        [ConfigurationProperty( "singleFile", DefaultValue = false )]
        public bool SingleFile
        {
            get { return ( bool ) this[ "singleFile" ]; }
            set { this[ "singleFile" ] = value; }
        }
    }
}
