/*
 * Mirrors a sentiment analysis result as a nested search-index document: an overall result with
 * confidence scores, the sentences it is split into, each sentence's opinions made of a target and
 * its assessments, and any warnings. Labels and texts are indexed for filtering and faceting,
 * while Offset and Length locate each span in the analysed text. Required members must be set in
 * every object initializer, so no level can be built without its label, scores and child
 * collections.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Sentiments;

public class SentimentIndex
{
    /// <summary>
    /// Result is the only sortable field in these types, so ordering tickets by sentiment works on
    /// this overall label alone.
    /// </summary>
    [SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
    public required string Result { get; set; }
    public required SentimentIndexScores ConfidenceScores { get; set; }
    /// <summary>
    /// Exposed as read-only collections, so callers assign a whole collection rather than adding
    /// items through this property.
    /// </summary>
    public required IReadOnlyCollection<SentimentIndexSentence> Sentences { get; set; }
    public required IReadOnlyCollection<SentimentIndexWarnings> Warnings { get; set; }
}

public class SentimentIndexAssessment
{
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public required string Sentiment { get; set; }
    public required SentimentIndexScores ConfidenceScores { get; set; }
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public required string Text { get; set; }

    /// <summary>
    /// Not required, so an assessment built without it reads as not negated.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool IsNegated { get; set; }
    /// <summary>
    /// Offset and Length are not required and default to 0, so a zero pair can also mean the value
    /// was never set.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Offset { get; set; }
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Length { get; set; }
}

public class SentimentIndexScores
{
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double Positive { get; set; }
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double Neutral { get; set; }
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double Negative { get; set; }
}

public class SentimentIndexSentence
{
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public required string Sentiment { get; set; }
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public required string Text { get; set; }
    public required SentimentIndexScores ConfidenceScores { get; set; }
    public required IReadOnlyCollection<SentimentIndexSentenceOpinion> Opinions { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Offset { get; set; }
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Length { get; set; }
}

public class SentimentIndexSentenceOpinion
{
    public required SentimentIndexTarget Target { get; set; }
    public required IReadOnlyCollection<SentimentIndexAssessment> Assessments { get; set; }
}

public class SentimentIndexTarget
{
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public required string Sentiment { get; set; }
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public required string Text { get; set; }
    public required SentimentIndexScores ConfidenceScores { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Offset { get; set; }
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Length { get; set; }
}

public class SentimentIndexWarnings
{
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public required string WarningCode { get; set; }
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public required string Message { get; set; }
}
