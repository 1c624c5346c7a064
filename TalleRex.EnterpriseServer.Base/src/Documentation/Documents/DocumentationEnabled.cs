/*
 * One switch per documentation area, such as assets, notes, passwords and certificates; each one
 * defaults to false.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Documents;

public class DocumentationEnabled
{
    public bool Assets { get; set; }

    public bool Documents { get; set; }

    public bool Notes { get; set; }


    public bool PhotoGallery { get; set; }

    public bool Passwords { get; set; }

    public bool Certificates { get; set; }
    
    public bool Authorizers { get; set; }
}
