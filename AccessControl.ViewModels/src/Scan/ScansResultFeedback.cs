/*
 * Holds the result of a scan and optional title, text, ticket and customer texts; values are set
 * once by the constructor, defaulting to Success with all texts null.
 */
namespace AccessControl.ViewModels.Scan;

public class ScansResultFeedback
{
    public ScansResultFeedback(
        ScansResult scansResult = ScansResult.Success,
        string? title = null,
        string? text = null,
        string? ticketInfo = null,
        string? customerName = null)
    {
        ScansResult = scansResult;
        Title = title;
        Text = text;
        TicketInfo = ticketInfo;
        CustomerName = customerName;
    }

    public ScansResult ScansResult { get; private set; }
    public string? Title { get; private set; }
    public string? Text { get; private set; }
    public string? TicketInfo { get; private set; }
    public string? CustomerName { get; private set; }
}
