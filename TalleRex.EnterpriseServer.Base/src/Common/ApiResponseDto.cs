namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Standardized API response wrapper for all Enterprise Server operations.
/// </summary>
/// <typeparam name="T">The DTO type being returned</typeparam>
public class ApiResponseDto<T>
{
    /// <summary>
    /// Indicates whether the operation succeeded.
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// The returned data.
    /// </summary>
    public T? Data { get; set; }

    /// <summary>
    /// User-facing message describing the result.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Any validation or operation errors.
    /// </summary>
    public string[] Errors { get; set; }
}
