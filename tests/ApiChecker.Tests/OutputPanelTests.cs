using ApiChecker.Models;
using Xunit;
using static ApiChecker.Tests.TestEnvironment;

namespace ApiChecker.Tests;

/// <summary>
/// The Response and Request tabs with Copy and Clear, as the window drives them.
/// </summary>
public class OutputPanelTests
{
    [Fact]
    public async Task TabsSwitchTheActiveTextAndClearEmptiesOnlyIt()
    {
        var viewModel = NewViewModel();
        viewModel.ApiKey = ApiLogin;
        await RunAsync(viewModel, viewModel.SendCommand, Check(viewModel, CheckKind.Token));
        var response = viewModel.ResponseText;
        var request = viewModel.RequestText;

        Assert.Equal(response, viewModel.ActiveText);
        viewModel.ShowResponse = false;
        Assert.Equal(request, viewModel.ActiveText);
        Assert.True(viewModel.CopyCommand.CanExecute(null));

        viewModel.ClearCommand.Execute(null);

        Assert.Empty(viewModel.RequestText);
        Assert.Empty(viewModel.ActiveText);
        Assert.Equal(response, viewModel.ResponseText);
        Assert.False(viewModel.CopyCommand.CanExecute(null));
        Assert.False(viewModel.ClearCommand.CanExecute(null));

        viewModel.ShowResponse = true;
        Assert.Equal(response, viewModel.ActiveText);
        Assert.True(viewModel.ClearCommand.CanExecute(null));
    }
}
