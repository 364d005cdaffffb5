/*
 * Subclasses EntryHandler without overrides, so it behaves exactly like the base handler.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

namespace DorvoTia.Maui.CustomHandlers
{
    public class CustomEntryHandler : EntryHandler
    {
    }
}
