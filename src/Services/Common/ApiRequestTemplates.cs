/*
 * Builds the JSON request bodies for the API checks as strings, using System.Text.Json to
 * serialize dictionaries or anonymous objects whose property names become the JSON keys exactly as
 * written. Credentials and organizationId are trimmed before serialization. For example,
 * Nomenclature("  42 ") yields {"organizationId":"42","startRevision":0}.
 */
using System.Text.Json;

namespace ApiChecker.Services;

public static class ApiRequestTemplates
{
    public static string EmptyObject() => "{}";

    public static string AccessTokenV1(string apiLogin) =>
        JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["apiLogin"] = apiLogin.Trim()
        });

    public static string AccessTokenV2(string apiKey, string appId, string clientSecret) =>
        JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["apiKey"] = apiKey.Trim(),
            ["appId"] = appId.Trim(),
            ["clientSecret"] = clientSecret.Trim()
        });

    public static string OrganizationIds(IEnumerable<string> organizationIds) =>
        JsonSerializer.Serialize(new
        {
            organizationIds = organizationIds.ToArray(),
            returnAdditionalInfo = true,
            includeDisabled = true
        });

    public static string Nomenclature(string organizationId, long startRevision = 0) =>
        JsonSerializer.Serialize(new
        {
            organizationId = organizationId.Trim(),
            startRevision
        });

    /// <summary>
    /// externalMenuId and priceCategoryId are not trimmed. A null priceCategoryId is written as
    /// "priceCategoryId":null rather than omitted, because default serializer options keep null
    /// properties.
    /// </summary>
    public static string MenuById(string externalMenuId, IEnumerable<string> organizationIds, string? priceCategoryId = null, int version = 2) =>
        JsonSerializer.Serialize(new
        {
            externalMenuId,
            organizationIds = organizationIds.ToArray(),
            priceCategoryId,
            version
        });
}
