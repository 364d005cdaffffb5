/*
 * Handles ScanPerformed notifications by showing the scan feedback page. Navigation runs on the UI
 * thread through the injected dispatcher. The notification's fields are copied into a ScanFeedback
 * object, which is passed as a navigation parameter under the Routes.ScanFeedback key. If feedback
 * for an earlier scan is still on screen, it is cancelled and popped first, so the new scan
 * replaces it rather than stacking on top.
 */
using AccessControl.Maui.UI;
using AccessControl.Maui.UI.Pages.Scan;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Scan;
using MediatR;
using Microsoft.Maui.Dispatching;

namespace AccessControl.Maui.NotificationHandlers
{
    public class ScanFeedbackHandler : INotificationHandler<ScanPerformed>
    {
        private readonly IDispatcher _dispatcher;

        public ScanFeedbackHandler(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public async Task Handle(ScanPerformed notification, CancellationToken cancellationToken)
        {
            // Awaiting DispatchAsync makes Handle finish only after the navigation on the UI
            // thread has completed.
            await _dispatcher.DispatchAsync(async () =>
            {
                // Partial successes (some tickets already scanned) count as success for the
                // feedback screen, so only other results show as failures.
                var isSuccess = new[]
                {
                    ScansResult.Success,
                    ScansResult.PartialSuccess
                }.Contains(notification.ScansResult);

                var isAnimated = true;

                // Cancels the earlier modal and pops it without animation. The new page is then
                // pushed without animation too, so the swap looks immediate.
                if (Shell.Current.CurrentPage is ScanFeedbackPageModal modal)
                {
                    modal.Cancel();
                    await Shell.Current.GoToAsync("..", false);
                    isAnimated = false;
                }

                // The feedback object is stored in the parameter dictionary under the route name
                // itself.
                await Shell.Current.GoToAsync(Routes.ScanFeedback, isAnimated,
                    new Dictionary<string, object>
                    {
                        [Routes.ScanFeedback] = new ScanFeedback(isSuccess, notification.ScansResultDisplay)
                        {
                            IsPassive = notification.IsPassive,
                            EventName = notification.EventName,
                            AreaName = notification.AreaName,
                            EntranceName = notification.EntranceName,
                            ScanStatusDisplay = notification.StatusDisplay,
                            Message = notification.Message,
                            TicketInfo = notification.TicketInfo,
                            SeatInfo = notification.SeatInfo,
                            CustomerName = notification.CustomerName,
                            Barcode = notification.Barcode,
                            ScanModeDisplay = notification.ScanModeDisplay
                        }
                    });
            });
        }
    }
}
