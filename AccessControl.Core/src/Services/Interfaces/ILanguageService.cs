using AccessControl.Data.Model;

namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Service for managing application languages and localization.
	/// </summary>
	public interface ILanguageService
	{
		/// <summary>
		/// Gets all supported languages.
		/// </summary>
		/// <returns>List of supported languages.</returns>
		List<Language> GetLanguages();

		/// <summary>
		/// Gets the default language.
		/// </summary>
		/// <returns>Default language instance.</returns>
		Language GetDefaultLanguage();

		/// <summary>
		/// Sets the current locale for the application.
		/// </summary>
		/// <param name="languageCode">Language code (e.g., "el-GR", "en-US").</param>
		void SetLocale(string languageCode);

		/// <summary>
		/// Formats a currency amount according to the current locale.
		/// </summary>
		/// <param name="amount">The amount to format.</param>
		/// <param name="currencyCode">The currency code (ISO 4217) or currency symbol.</param>
		/// <returns>Formatted currency string.</returns>
		string FormatCurrency(double amount, string currencyCode);
	}
}
