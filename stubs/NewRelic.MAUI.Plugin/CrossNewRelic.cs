// Plain stand-in for the New Relic MAUI plugin (a monitoring service): it records the calls it gets
// and sends nothing anywhere.
namespace NewRelic.MAUI.Plugin
{
    public interface INewRelicMethods
    {
        void Start(string applicationToken);

        void HandleUncaughtException(bool shouldThrowFormattedException = true);

        void TrackShellNavigatedEvents();

        void AnalyticsEventEnabled(bool enabled);

        void NetworkRequestEnabled(bool enabled);

        void NetworkErrorRequestEnabled(bool enabled);

        bool RecordBreadcrumb(string name, Dictionary<string, object> attributes);
    }

    public static class CrossNewRelic
    {
        public static NewRelicRecorder Current { get; } = new();
    }

    /// <summary>Keeps every call made, by name, with its arguments.</summary>
    public sealed class NewRelicRecorder : INewRelicMethods
    {
        private readonly List<(string Call, object[] Arguments)> _calls = new();

        public IReadOnlyList<(string Call, object[] Arguments)> Calls
        {
            get
            {
                lock (_calls)
                {
                    return _calls.ToList();
                }
            }
        }

        /// <summary>
        /// Only records the token and starts no agent. The plugin's Start begins monitoring with
        /// it.
        /// </summary>
        public void Start(string applicationToken) => Record(nameof(Start), applicationToken);

        public void HandleUncaughtException(bool shouldThrowFormattedException = true) => Record(nameof(HandleUncaughtException), shouldThrowFormattedException);

        public void TrackShellNavigatedEvents() => Record(nameof(TrackShellNavigatedEvents));

        public void AnalyticsEventEnabled(bool enabled) => Record(nameof(AnalyticsEventEnabled), enabled);

        public void NetworkRequestEnabled(bool enabled) => Record(nameof(NetworkRequestEnabled), enabled);

        public void NetworkErrorRequestEnabled(bool enabled) => Record(nameof(NetworkErrorRequestEnabled), enabled);

        /// <summary>
        /// Always returns true once the call is recorded, whereas the plugin's call reports whether
        /// the breadcrumb was actually recorded.
        /// </summary>
        public bool RecordBreadcrumb(string name, Dictionary<string, object> attributes)
        {
            Record(nameof(RecordBreadcrumb), name, attributes);
            return true;
        }

        private void Record(string call, params object[] arguments)
        {
            lock (_calls)
            {
                _calls.Add((call, arguments));
            }
        }
    }
}
