/*
 * Marks a check's state; None is the default zero value before running.
 */
namespace ApiChecker.Models;

public enum CheckStatus
{
    None,
    Running,
    Success,
    Error,
}
