/*
 * The indexer returns each key itself; Invalidate re-raises all bindings through the dispatcher.
 */
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.Infrastructure;
public class TranslationBinder : BindableObject
{
	public object this[string key]
	{
		get
		{
			return key;
		}
	}

	public void Invalidate()
	{
		this.Dispatcher.Dispatch(() => OnPropertyChanged(null));
	}
}
