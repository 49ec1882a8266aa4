using System.Globalization;
using System.Linq;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// The game's short forms over SmartLocalization, visible from every namespace.
/// </summary>
public static class LocalizationExtensions
{
    /// <summary>
    /// The current language's text of the key, or the key itself when the table has none; never null.
    /// </summary>
    public static string Localize(this string key)
    {
        return LanguageManager.Instance.GetTextValue(key) ?? key ?? string.Empty;
    }

    /// <summary>
    /// Switches to the device language when the table has it; otherwise the default language stays.
    /// </summary>
    public static void SetLocalizationBySystemLanguage(this LanguageManager languageManager)
    {
        var systemLanguage = Application.systemLanguage.ToString();
        var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
            .FirstOrDefault(c => c.EnglishName == systemLanguage);
        if (culture != null && languageManager.IsLanguageSupported(culture.TwoLetterISOLanguageName))
        {
            languageManager.ChangeLanguage(culture.TwoLetterISOLanguageName);
        }
    }
}
