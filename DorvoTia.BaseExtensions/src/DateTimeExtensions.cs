/*
 * Shifts a DateTime's wall-clock fields between zones using NodaTime's tz database, treating
 * London as the pivot; results come back with unspecified Kind.
 */
using NodaTime;
using NodaTime.Extensions;
using System;
namespace DorvoTia.BaseExtensions
{
    public static class DateTimeExtensions
    {
        static readonly string defaultTimeZone = "Europe/London";
        public static DateTime ConvertToGMT(this DateTime dateTime)
        {
            // AtStrictly throws when this clock time is skipped or ambiguous in the system zone.
            var localDate = DateTimeZoneProviders.Tzdb.GetSystemDefault().AtStrictly(dateTime.ToLocalDateTime());
            var zoneTime = DateTimeZoneProviders.Tzdb[defaultTimeZone];
            return localDate.WithZone(zoneTime).ToDateTimeUnspecified();
        }

        public static DateTime ConvertGMTDateToTimeZone(this DateTime dateTime, string timeZone)
        {
            var defaultToZone = DateTimeZoneProviders.Tzdb[defaultTimeZone];
            // A null or empty zone id falls back to London.
            var toZone = DateTimeZoneProviders.Tzdb[string.IsNullOrEmpty(timeZone) ? defaultTimeZone : timeZone];
            // Lenient mapping never throws: skipped times move forward, ambiguous ones take the
            // earlier offset.
            var LocalDate = dateTime.ToLocalDateTime().InZoneLeniently(defaultToZone);
            var zonedTime = LocalDate.WithZone(toZone);
            return zonedTime.LocalDateTime.ToDateTimeUnspecified();
        }

    }
}
