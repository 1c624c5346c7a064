using System;
using System.Collections;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;

/// <summary>
/// PDF generator whose template and value table are passed in directly instead of being built by a
/// subclass.
/// </summary>
public class PdfGeneratorGeneral : PdfGeneratorTemplateSelectpdf
{
    private readonly string _template;

    private readonly Hashtable _values;

    /// <summary>
    /// Both arguments are required; null throws at construction rather than during generation.
    /// </summary>
    public PdfGeneratorGeneral(string template, Hashtable values)
    {
        _template = template ?? throw new ArgumentNullException(nameof(template));
        _values = values ?? throw new ArgumentNullException(nameof(values));
    }

    protected override Hashtable GetDocumentData() => _values;

    protected override string GetDocumentTemplate() => _template;
}
