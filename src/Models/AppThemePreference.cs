/*
 * Holds theme and interface-language choices; System is each enum's default zero value.
 */
namespace ApiChecker.Models;

public enum AppThemePreference
{
    System,
    Light,
    Dark,
}

public enum AppLanguage
{
    System,
    Russian,
    Kazakh,
    Ukrainian,
    English,
    German,
}
