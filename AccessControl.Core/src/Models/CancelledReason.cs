/*
 * Result reason that marks cancellation; each read of Metadata builds a new empty dictionary.
 */
using FluentResults;

namespace AccessControl.Core.Models;

public class CancelledReason : IReason
{
    public string Message => "Cancelled";
    public Dictionary<string, object> Metadata => new Dictionary<string, object>();
}
