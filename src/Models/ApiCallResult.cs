/*
 * Holds one API call outcome: success flag, request and response text, optional error.
 */
namespace ApiChecker.Models;

public sealed class ApiCallResult
{
    public required bool IsSuccess { get; init; }
    public required string RequestText { get; init; }
    public required string ResponseText { get; init; }
    public string? ErrorMessage { get; init; }
}
