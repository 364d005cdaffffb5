/*
 * Gives access to the logged-in user, which callers treat as possibly null.
 */
using AccessControl.Models;

namespace AccessControl.Core.Providers.Interfaces
{
    public interface IUserProvider
    {
        User LoggedInUser { get; }
    }
}
