/*
 * Answers a configuration request with the cached ConfigurationData, giving TypedCache.Get a
 * freshly built default configuration for when nothing is cached; the string in the request is not
 * read.
 */
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class ConfigurationGetHandler : ServiceHandler<string, ConfigurationData>
    {
        protected override ConfigurationData Process(ServiceRequestInfo<string> info)
        {
            // The default object is built on every call, even when a cached configuration exists.
            return TypedCache<ConfigurationData>.Get<ConfigurationData>(ConfigurationData.Create(
                0, 0, GlobalSettings.DefaultCurrencyFormat, false, true, false, 0, WorkingDays.None, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime, 0,
                GlobalSettings.NumberFormat.NumberDecimalSeparator, GlobalSettings.NumberFormat.NumberGroupSeparator, 3,
                0x11B, string.Empty, string.Empty, PrintOptions.All,
                "default", "", new Colour(0), GlobalSettings.EndOfTime, GlobalSettings.BeginOfTime));
        }
    }
}
