/*
 * Registers the scan validator and a caller-built state provider as singletons, so the factory
 * runs once per container and ScanValidator receives that provider through its constructor.
 */
using Microsoft.Extensions.DependencyInjection;
using DorvoTia.Scanning.Services;

namespace DorvoTia.Scanning.Extensions
{
	public static class DependencyInjectionExtensions
	{
		public static void AddScanningService(this IServiceCollection services, Func<IServiceProvider, IScanningStateProvider> scanningStateProviderFunc)
		{
			services.AddSingleton<IScanningStateProvider>(x => scanningStateProviderFunc.Invoke(x));
			services.AddSingleton<IScanValidator, ScanValidator>();
		}
	}
}
