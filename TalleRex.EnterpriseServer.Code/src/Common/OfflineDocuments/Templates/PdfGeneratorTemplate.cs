/*
 * Base for PDF documents: merges a subclass's template into an embedded master page, evaluates it
 * with the subclass's data through the package controller, and hands the HTML to a subclass
 * converter. A file URL to a "SmartAdmin" folder is passed as the base URL so relative links in
 * the HTML resolve to local files. Resource names follow the runtime type's namespace, as they are
 * computed in the constructor from GetType().
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Base.Defer;
using Microsoft.AspNetCore.Hosting;


namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;

public abstract class PdfGeneratorTemplate
{    
    #region Properties

    private readonly string _placeHolderName = "<!-- DocumentContentPlaceHolder -->";
    private readonly string _documentPageFooter;
    private readonly string _masterPageResourceName;

    private readonly string _smartAdminFolderName = "SmartAdmin";

    /// <summary>
    /// Set by each GenerateDocument call and read by GetSmartAdminFilesPath, so it holds the
    /// environment of the latest call.
    /// </summary>
    private IWebHostEnvironment _hostingEnvironment;

    #endregion

    #region Constructors

    /// <summary>
    /// Resource names are fixed here from the runtime subclass's namespace, e.g.
    /// "A.B.Templates.DocumentsMasterPage.html" for a type "A.B.Doc".
    /// </summary>
    private protected PdfGeneratorTemplate()
    {     
        var baseNameSpace = BaseNameSpace;

        _documentPageFooter = baseNameSpace + ".Templates.DocumentPageFooter.html";
        _masterPageResourceName = baseNameSpace + ".Templates.DocumentsMasterPage.html";
    }

    #endregion

    #region Properties

    protected string BaseNameSpace
    {
        get
        {
            var words = GetType().FullName?.Split('.');
            return words != null ? string.Join(".", words.Take(words.Length - 1)) : "";
        }
    }

    #endregion


    public byte[] GenerateDocument(Defer<IPackageController> packageController, IWebHostEnvironment hostingEnvironment)
    {
        // Must be stored before GetSmartAdminFilesPath runs below, which reads it.
        _hostingEnvironment = hostingEnvironment;
        var masterPage = GetDocumentMasterPage();
        var documentTemplate = GetDocumentTemplate();
        var document = masterPage.Replace(_placeHolderName, documentTemplate); ;
        var values = GetDocumentData();

        var resultDocument = packageController.Value.EvaluateTemplate(document, values);
        var baseUrl = "file:///" + GetSmartAdminFilesPath().Replace("\\", "/").TrimEnd('/') + "/";

        return ConvertHtmlToPdf(resultDocument, baseUrl);
    }

    /// <summary>
    /// Uses the hosting environment's BelneTiaPath when one was given, else the folder of the
    /// executing assembly.
    /// </summary>
    protected virtual string GetSmartAdminFilesPath()
    {
        if (_hostingEnvironment != null)
            return _hostingEnvironment.BelneTiaPath + "/" + _smartAdminFolderName;

        return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", _smartAdminFolderName);
    }

    protected string GetDocumentMasterPage() => GetResourceContent(_masterPageResourceName);


    protected string GetDocumentPageFooter() => GetResourceContent(_documentPageFooter);


    /// <summary>
    /// Reads from the assembly holding this class; a missing resource gives an empty string.
    /// </summary>
    protected string GetResourceContent(string resourceName)
    {
        string content = string.Empty;
        var assembly = Assembly.GetExecutingAssembly();
        using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
        {
            if (resourceStream != null)
            {
                using (var reader = new StreamReader(resourceStream))
                    content = reader.ReadToEnd();
            }
        }

        return content;
    }


    protected abstract Hashtable GetDocumentData();

    protected abstract string GetDocumentTemplate();

    /// <summary>
    /// Turns the evaluated HTML into PDF bytes; baseUrl resolves relative links.
    /// </summary>
    protected abstract byte[] ConvertHtmlToPdf(string htmlDocument, string baseUrl);
}
