namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Implemented per platform, so callers need no platform checks of their own.
	/// </summary>
	public interface IKeyboardDismissalService
	{
		/// <summary>
		/// Attempts to dismiss the soft keyboard on the current platform (no-op elsewhere)
		/// </summary>
		void DismissKeyboard();
	}
}
