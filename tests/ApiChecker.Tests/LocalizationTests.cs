using ApiChecker.Models;
using ApiChecker.Services;
using Xunit;

namespace ApiChecker.Tests;

public class LocalizationTests
{
    [Fact]
    public void TextsFollowTheLanguageAndFallBackToEnglishThenToTheKey()
    {
        LocalizationService.SetLanguage(AppLanguage.German);
        Assert.Equal("Sprache", LocalizationService.T("Settings.Language"));
        Assert.Equal("Englisch", LocalizationService.GetLanguageOptions().Single(option => option.Value == AppLanguage.English).Title);

        LocalizationService.SetLanguage(AppLanguage.Russian);
        Assert.Equal("Английский", LocalizationService.GetLanguageOptions().Single(option => option.Value == AppLanguage.English).Title);

        LocalizationService.SetLanguage(AppLanguage.Kazakh);
        Assert.Equal("Ашық", LocalizationService.T("Theme.Light"));
        Assert.Equal("Key from iikoWeb", LocalizationService.T("ApiKey.Placeholder"));
        Assert.Equal("No.Such.Key", LocalizationService.T("No.Such.Key"));
    }
}
