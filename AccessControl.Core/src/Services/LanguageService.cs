/*
 * Supplies a fixed list of UI languages, picks a default from the current UI culture, applies a
 * chosen culture and formats money amounts. SetLocale sets the default and current-thread cultures
 * and pushes the same culture into each resource class, so later strings and number formats follow
 * it. GetDefaultLanguage, FormatCurrency and GetCurrencySymbol all look codes up in the list that
 * GetLanguages builds. FormatCurrency depends on the current culture that SetLocale sets.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace AccessControl.Core.Services;

/// <summary>
/// Service to manage languages
/// </summary>
public class LanguageService : ILanguageService
{
    /// <summary>
    /// This code must stay in the list from GetLanguages, because GetDefaultLanguage calls First on
    /// it and would throw if it were missing.
    /// </summary>
    private const string _defaultLanguageCode = "en-GB";

    private readonly ILogger<LanguageService> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="LanguageService"/> class.
    /// </summary>
    /// <param name="logger">Logger</param>
    public LanguageService(ILogger<LanguageService> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <inheritdoc/>
    public List<Language> GetLanguages()
    {
        // A new list is built on each call, so a caller that changes it does not affect other
        // callers.
        return [
            new Language { Code = "da-DK", Name = "Dansk" },
            new Language { Code = _defaultLanguageCode, Name = "English (GB)" },
            new Language { Code = "en-US", Name = "English (US)" },
            new Language { Code = "nl-NL", Name = "Nederlands" },
            new Language { Code = "nl-BE", Name = "Nederlands (BE)" },
            new Language { Code = "pt-PT", Name = "Português" },
            new Language { Code = "es-ES", Name = "Spanish" },
            new Language { Code = "fr-FR", Name = "Français" }
                ];
    }

    /// <inheritdoc/>
    public Language GetDefaultLanguage()
    {
        // The match is an exact, case-sensitive comparison of culture names, so "fr-FR" matches,
        // but "fr" or "fr-CA" falls through to en-GB.
        Language? language = GetLanguages().Where(l => l.Code == CultureInfo.CurrentUICulture.Name).FirstOrDefault();

        language ??= GetLanguages().Where(l => l.Code == _defaultLanguageCode).First();

        return language;
    }

    /// <inheritdoc/>
    public void SetLocale(string languageCode)
    {
        if (string.IsNullOrEmpty(languageCode))
        {
            // Null and empty codes both throw ArgumentNullException.
            throw new ArgumentNullException(nameof(languageCode));
        }

        CultureInfo culture;

        try
        {
            culture = CultureInfo.CreateSpecificCulture(languageCode);
        }
        catch (CultureNotFoundException ex)
        {
            _logger.LogError(ex, "No culture info found for {LanguageCode}", languageCode);
            // The fallback goes through GetDefaultLanguage, so it uses the current UI culture if
            // that is listed, and en-GB otherwise.
            culture = CultureInfo.CreateSpecificCulture(GetDefaultLanguage().Code);
        }

        // The default-thread values apply to threads created later that set no culture of their
        // own. The current thread already has its culture fixed, so it is set separately below.
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;

        // Each resource class holds its own Culture, so the resource strings follow this culture
        // and not whatever thread reads them.
        SetResourceCulture(culture);
    }

    /// <inheritdoc/>
    public string FormatCurrency(double amount, string currencyCode)
    {
        if (currencyCode == null)
        {
            // The amount gets two decimals and no symbol, using the current culture's separator,
            // so 12.5 gives "12.50", or "12,50" under da-DK.
            return amount.ToString("0.00");
        }

        // The currency code is first matched against language codes, so culture names such as
        // "da-DK" give that culture's currency formatting and symbol.
        var language = GetLanguages().FirstOrDefault(x => x.Code == currencyCode);

        if (language == null)
        {
            // Other codes are taken as ISO 4217 codes or symbols and shown in the current
            // culture's currency format, with the symbol of a listed culture using that currency.
            var format = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            // For example, "EUR" under en-GB resolves to "€" from nl-NL, and 12.5 is formatted as
            // "€12.50" with the en-GB pattern.
            format.CurrencySymbol = GetCurrencySymbol(currencyCode);
            return string.Format(format, "{0:C}", amount);
        }

        var culture = CultureInfo.GetCultureInfo(language.Code);
        if (culture == null)
        {
            return amount.ToString("0.00");
        }

        // A listed code such as "da-DK" uses that culture's own pattern and symbol, its kroner
        // formatting.
        return string.Format(culture, "{0:C}", amount);
    }

    /// <summary>
    /// Gets the symbol for an ISO 4217 code from the listed cultures, or the given text itself
    /// </summary>
    /// <param name="currencyCode">ISO 4217 code or currency symbol</param>
    private string GetCurrencySymbol(string currencyCode)
    {
        // The list is scanned in order and the first match wins, so for EUR, which several entries
        // share, nl-NL supplies the symbol. The comparison ignores case, so "eur" also matches.
        foreach (var language in GetLanguages())
        {
            var region = new RegionInfo(language.Code);
            if (string.Equals(region.ISOCurrencySymbol, currencyCode, StringComparison.OrdinalIgnoreCase))
            {
                return region.CurrencySymbol;
            }
        }

        // Text that matches no listed region, such as "CHF" or "$", is returned as it is and shown
        // as the symbol.
        return currencyCode;
    }

    /// <summary>
    /// Sets the culture on all resource classes
    /// </summary>
    /// <param name="cultureInfo">Culture to apply</param>
    private void SetResourceCulture(CultureInfo cultureInfo)
    {
        // Each resource class is set on its own, so a class missing from this list does not get
        // the culture chosen in SetLocale.
        AccessControl.Resources.Shared.Culture = cultureInfo;

        AccessControl.Resources.EventManagement.AreaSelector.Culture = cultureInfo;
        AccessControl.Resources.EventManagement.EntranceSelector.Culture = cultureInfo;
        AccessControl.Resources.EventManagement.EventDashboard.Culture = cultureInfo;
        AccessControl.Resources.EventManagement.EventDetails.Culture = cultureInfo;
        AccessControl.Resources.EventManagement.TicketTypeSelector.Culture = cultureInfo;

        AccessControl.Resources.DownloadItemSelection.AreaConfigurationSearch.Culture = cultureInfo;
        AccessControl.Resources.DownloadItemSelection.EventSearch.Culture = cultureInfo;
        AccessControl.Resources.DownloadItemSelection.DownloadItemSelectionPage.Culture = cultureInfo;
        AccessControl.Resources.DownloadItemSelection.PromoterSelection.Culture = cultureInfo;

        AccessControl.Resources.MyDevice.LanguageSelector.Culture = cultureInfo;
        AccessControl.Resources.MyDevice.MyDevice.Culture = cultureInfo;

        AccessControl.Resources.Scanning.OrderDetails.Culture = cultureInfo;
        AccessControl.Resources.Scanning.ScanContext.Culture = cultureInfo;
        AccessControl.Resources.Scanning.ScanModeEnumeration.Culture = cultureInfo;
        AccessControl.Resources.Scanning.ScanningHub.Culture = cultureInfo;
        AccessControl.Resources.Scanning.ScanResultTypeEnumeration.Culture = cultureInfo;

        AccessControl.Resources.Report.Report.Culture = cultureInfo;
        AccessControl.Resources.Update.Update.Culture = cultureInfo;
    }
}
