/*
 * Produces an HTML document as UTF-8 bytes by placing a subclass's template inside a master page
 * read from embedded resources and evaluating the result with the subclass's data through the
 * package controller. The master page's resource name is derived from the namespace of the runtime
 * type, so each subclass finds the master page in its own namespace's Templates folder. Subclasses
 * supply only the template text and the value table.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;


namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;


public abstract class HtmlGeneratorTemplate
{
    #region Properties

    /// <summary>
    /// Marker in the master page that the document template replaces.
    /// </summary>
    private readonly string _placeHolderName = "<!-- DocumentContentPlaceHolder -->";
    private readonly string _masterPageResourceName;

    #endregion

    #region Constructors

    /// <summary>
    /// GetType() returns the runtime subclass even inside this constructor, so the resource name
    /// follows the subclass's namespace, e.g. a type "A.B.Doc" gives
    /// "A.B.Templates.DocumentsHtmlMasterPage.html".
    /// </summary>
    private protected HtmlGeneratorTemplate()
    {
        var baseNameSpace = BaseNameSpace;

        _masterPageResourceName = baseNameSpace + ".Templates.DocumentsHtmlMasterPage.html";
    }

    #endregion

    #region Properties

    protected string BaseNameSpace
    {
        get
        {
            // Drops the last dotted part of the full type name, leaving the namespace.
            var words = GetType().FullName?.Split('.');
            return words != null ? string.Join(".", words.Take(words.Length - 1)) : "";
        }
    }

    #endregion

    public byte[] GenerateDocument(Defer<IPackageController> packageController)
    {
        // When the master page resource is absent it is empty, the replacement finds no marker,
        // and the evaluated document is empty.
        var masterPage = GetDocumentMasterPage();
        var documentTemplate = GetDocumentTemplate();
        var document = masterPage.Replace(_placeHolderName, documentTemplate); ;
        var values = GetDocumentData();

        // The template must be merged into the master page before evaluation so markers inside
        // both are filled from the same values.
        var resultDocument = packageController.Value.EvaluateTemplate(document, values);

        return Encoding.UTF8.GetBytes(resultDocument);
    }

    protected abstract Hashtable GetDocumentData();

    protected abstract string GetDocumentTemplate();

    protected string GetDocumentMasterPage() => GetResourceContent(_masterPageResourceName);


    /// <summary>
    /// Looks up the resource in the assembly holding this class, not in a subclass's assembly; a
    /// missing resource yields an empty string.
    /// </summary>
    internal  static string GetResourceContent(string resourceName)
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

    /// <summary>
    /// Like GetResourceContent but returns raw bytes, or an empty array when the resource is
    /// absent.
    /// </summary>
    internal static byte[] GetResourceContentInByte(string resourceName)
    {
        byte[] bytes = new byte[0];
        var assembly = Assembly.GetExecutingAssembly();
        using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
            if (resourceStream != null)
                bytes = resourceStream.ReadBytes();
        return bytes;
    }
}
