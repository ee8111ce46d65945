using ApiChecker.Models;
using ApiChecker.Services;
using Xunit;
using static ApiChecker.Tests.TestEnvironment;

namespace ApiChecker.Tests;

/// <summary>
/// The ten checks, run as the window runs them, against the iikoCloud stand-in.
/// </summary>
public class CheckTests
{
    [Fact]
    public async Task SendingOneCheckFirstInSessionGetsTokenAndOrganizations()
    {
        var viewModel = NewViewModel();
        viewModel.ApiKey = ApiLogin;
        var terminals = Check(viewModel, CheckKind.Terminals);

        await RunAsync(viewModel, viewModel.SendCommand, terminals);

        Assert.Equal(CheckStatus.Success, terminals.Status);
        Assert.Same(terminals, viewModel.SelectedCheck);
        Assert.StartsWith($"POST {StubUrl}/api/1/terminal_groups\n", terminals.RequestText);
        Assert.Contains("\nAuthorization: Bearer ", terminals.RequestText);
        Assert.Contains("\n\n{\n  \"organizationIds\": [\n    \"" + FirstOrganizationId, terminals.RequestText);
        Assert.StartsWith("HTTP 200 OK\n\n{", terminals.ResponseText);
        Assert.Contains("\"terminalGroups\"", terminals.ResponseText);
        Assert.Equal(terminals.ResponseText, viewModel.ActiveText);
        Assert.All(viewModel.Checks.Where(check => check != terminals), check => Assert.Equal(CheckStatus.None, check.Status));
    }

    [Fact]
    public async Task CheckAllSkipsNomenclatureUntilAnOrganizationIdIsEntered()
    {
        var viewModel = NewViewModel();
        viewModel.ApiKey = ApiLogin;

        await RunAsync(viewModel, viewModel.CheckAllCommand);

        Assert.All(viewModel.Checks, check => Assert.Equal(
            check.Kind == CheckKind.Nomenclature ? CheckStatus.None : CheckStatus.Success, check.Status));
        Assert.Contains("\"priceCategoryId\": \"8e7d6c5b-4a39-4281-9f70-6e5d4c3b2a01\"",
            Check(viewModel, CheckKind.IikoWebMenuById).RequestText);

        viewModel.OrganizationId = FirstOrganizationId;
        await RunAsync(viewModel, viewModel.CheckAllCommand);

        Assert.All(viewModel.Checks, check => Assert.Equal(CheckStatus.Success, check.Status));
        Assert.Contains("\"revision\": 1024", Check(viewModel, CheckKind.Nomenclature).ResponseText);
    }

    [Fact]
    public async Task CheckAllStopsAtTokenWhenTheApiKeyIsUnknown()
    {
        var viewModel = NewViewModel();
        viewModel.ApiKey = "unknown-api-key";

        await RunAsync(viewModel, viewModel.CheckAllCommand);

        var token = Check(viewModel, CheckKind.Token);
        Assert.Equal(CheckStatus.Error, token.Status);
        Assert.StartsWith("HTTP 401 Unauthorized\n\n", token.ResponseText);
        Assert.All(viewModel.Checks.Skip(1), check =>
        {
            Assert.Equal(CheckStatus.None, check.Status);
            Assert.Empty(check.RequestText);
        });
    }

    [Fact]
    public async Task DeveloperDataGetsTokenV2OnIikoCloudOnlyAndSyrveLiveUsesV1()
    {
        var viewModel = NewViewModel();
        viewModel.ApiKey = V2ApiKey;
        viewModel.AppId = V2AppId;
        viewModel.ClientSecret = V2ClientSecret;
        var token = Check(viewModel, CheckKind.Token);

        viewModel.SelectedServer = IikoServer.All.Single(server => server.Platform == ApiPlatform.IikoCloud);
        await RunAsync(viewModel, viewModel.SendCommand, token);
        Assert.Equal(CheckStatus.Success, token.Status);
        Assert.StartsWith($"POST {StubUrl}/api/2/access_token\n", token.RequestText);
        Assert.Contains("\"clientSecret\": \"" + V2ClientSecret + "\"", token.RequestText);

        viewModel.SelectedServer = IikoServer.All.Single(server => server.Platform == ApiPlatform.SyrveLive);
        await RunAsync(viewModel, viewModel.SendCommand, token);
        Assert.Equal(CheckStatus.Success, token.Status);
        Assert.StartsWith($"POST {StubUrl}/api/1/access_token\n", token.RequestText);
        Assert.DoesNotContain("clientSecret", token.RequestText);
    }

    [Fact]
    public async Task MissingApiKeyOrOrganizationIdFailsWithoutSending()
    {
        var viewModel = NewViewModel();
        var organizations = Check(viewModel, CheckKind.Organizations);

        await RunAsync(viewModel, viewModel.SendCommand, organizations);

        Assert.Equal(CheckStatus.Error, organizations.Status);
        Assert.Empty(organizations.RequestText);
        Assert.Equal(LocalizationService.T("Error.ApiKeyRequired"), organizations.ResponseText);

        viewModel.ApiKey = ApiLogin;
        var nomenclature = Check(viewModel, CheckKind.Nomenclature);
        await RunAsync(viewModel, viewModel.SendCommand, nomenclature);

        Assert.Equal(CheckStatus.Error, nomenclature.Status);
        Assert.Empty(nomenclature.RequestText);
        Assert.Equal(LocalizationService.T("Error.OrgIdRequired"), nomenclature.ResponseText);
    }

    [Fact]
    public async Task ChangingTheServerClearsTheChecksAndTheNextCheckCarriesANewToken()
    {
        var viewModel = NewViewModel();
        viewModel.ApiKey = ApiLogin;
        var payments = Check(viewModel, CheckKind.Payments);
        await RunAsync(viewModel, viewModel.CheckAllCommand);
        var firstAuthorization = AuthorizationOf(payments.RequestText);

        viewModel.SelectedServer = IikoServer.All.Single(server => server.Platform == ApiPlatform.SyrveLive);

        Assert.All(viewModel.Checks, check =>
        {
            Assert.Equal(CheckStatus.None, check.Status);
            Assert.Empty(check.RequestText);
            Assert.Empty(check.ResponseText);
        });
        Assert.Empty(viewModel.ActiveText);

        await RunAsync(viewModel, viewModel.SendCommand, payments);

        Assert.Equal(CheckStatus.Success, payments.Status);
        Assert.NotEqual(firstAuthorization, AuthorizationOf(payments.RequestText));
    }

    [Fact]
    public async Task ServerErrorsAndConnectionFailuresAreFailedResultsThatShowTheRequest()
    {
        var service = new IikoApiService();
        var server = IikoServer.All[0];

        var unknownOrganization = await service.ExecuteAsync(CheckKind.Nomenclature, server, ApiLogin, "", "", "no-such-organization");

        Assert.False(unknownOrganization.IsSuccess);
        Assert.Equal("Organization is missing or unknown", unknownOrganization.ErrorMessage);
        Assert.StartsWith("HTTP 400 Bad Request\n\n", unknownOrganization.ResponseText);

        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var closedUrl = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("APICHECKER_API_URL", closedUrl);
        try
        {
            var unreachable = await service.ExecuteAsync(CheckKind.Token, server, ApiLogin, "", "", "");

            Assert.False(unreachable.IsSuccess);
            Assert.StartsWith($"POST {closedUrl}/api/1/access_token\n", unreachable.RequestText);
            Assert.False(string.IsNullOrWhiteSpace(unreachable.ResponseText));
        }
        finally
        {
            Environment.SetEnvironmentVariable("APICHECKER_API_URL", StubUrl);
        }
    }

    private static string AuthorizationOf(string requestText) =>
        requestText.Split('\n').Single(line => line.StartsWith("Authorization: Bearer ", StringComparison.Ordinal));
}
