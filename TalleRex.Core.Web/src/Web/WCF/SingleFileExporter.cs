/*
 * Merges all the XML schemas that WSDL export produced into the types section of the single WSDL
 * document.
 */
using System;
using System.ServiceModel.Description;
using System.Web.Services.Description;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TalleRex.Core.Web.WCF
{
    internal class SingleFileExporter
    {
        internal static void ExportEndpoint( WsdlExporter wsdlExporter )
        {
            // Only one WSDL document can be merged into, so more than one throws.
            if ( wsdlExporter.GeneratedWsdlDocuments.Count > 1 )
                throw new ApplicationException( "Single file option is not supported in multiple wsdl files" );
            System.Web.Services.Description.ServiceDescription wsdl = wsdlExporter.GeneratedWsdlDocuments[0];
            XmlSchemas singleFileSchemas = new XmlSchemas();
            // Collects every generated schema into one set.
            foreach ( XmlSchema extSchema in wsdlExporter.GeneratedXmlSchemas.Schemas() )
                singleFileSchemas.Add( extSchema );
            // Include references are cleared because every schema is now inline in the same
            // document.
            foreach ( XmlSchema schema in singleFileSchemas )
                schema.Includes.Clear();
            // The old schema list is emptied first, so no schema appears twice.
            wsdl.Types.Schemas.Clear();
            wsdl.Types.Schemas.Add( singleFileSchemas );
        }
    }
}
