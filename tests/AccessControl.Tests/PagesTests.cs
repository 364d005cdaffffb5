/*
 * Lists every non-abstract page type under the app's pages namespace and resolves each one from
 * the device's service container. It adds every page the shell's content items create, then
 * measures and arranges each one at 480 by 800 on the main thread. A failure is recorded, not
 * thrown, so a single run reports every broken page. A page left without a binding context also
 * counts as a failure, except for the two types named below.
 */
using AccessControl.Maui;
using AccessControl.Maui.UI.Pages.Scan;

namespace AccessControl.Tests;

/// <summary>The app's pages, as the container and the shell build them.</summary>
public class PagesTests
{
    [Fact]
    public void EveryPageIsCreatedWithItsViewModelAndLaidOut()
    {
        using var app = RunningApp.SignedIn();
        var pages = typeof(AppShell).Assembly.GetTypes()
            .Where(type => type.IsSubclassOf(typeof(Page)) && !type.IsAbstract && type.Namespace!.StartsWith("AccessControl.Maui.UI.Pages"))
            .ToList();
        // The lower bound makes the test fail, rather than pass with nothing checked, if the
        // namespace filter stops finding the pages.
        Assert.True(pages.Count >= 27);

        var failures = new List<string>();
        app.Device.Do(() =>
        {
            var shellPages = app.Device.Shell.Items.SelectMany(item => item.Items).SelectMany(section => section.Items)
                .Select(content => ((IShellContentController)content).GetOrCreateContent());
            foreach (var page in pages.Select(app.Device.Services.GetRequiredService).Cast<Page>().Concat(shellPages))
            {
                try
                {
                    page.Measure(480, 800);
                    page.Arrange(new Rect(0, 0, 480, 800));
                    // The order search gets its view model with the searched code, the feedback with the scan.
                    if (page.BindingContext is null && page is not (OrderSearchPage or ScanFeedbackPageModal))
                    {
                        failures.Add($"{page.GetType().Name}: no view model");
                    }
                }
                catch (Exception ex)
                {
                    failures.Add($"{page.GetType().Name}: {ex}");
                }
            }
        });

        Assert.Empty(failures);
        // This also fails on any crash the host device recorded while the pages were built.
        Assert.Empty(app.Device.Crashes);
    }
}
