/*
 * Lists the two API platforms, IikoCloud and SyrveLive, as enum values.
 */
namespace ApiChecker.Models;

public enum ApiPlatform
{
    IikoCloud,
    SyrveLive,
}
