// Plain stand-in for Firebase Remote Config and Analytics, whose server can't be had here.
// Remote values come from a local JSON object file named by the environment variable
// REMOTE_CONFIG_FILE (the setting); analytics events are only logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    /// <summary>
    /// Firebase's ConfigInfo also reports the time of the last fetch. This one has only the status,
    /// the failure reason and the throttle end.
    /// </summary>
    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        /// <summary>Never throttled here, so it stays DateTime.MinValue.</summary>
        public DateTime ThrottledEndTime { get; }
    }

    /// <summary>
    /// Only the string reading is given here. Firebase's ConfigValue also offers boolean, number
    /// and byte-array readings and the source of the value.
    /// </summary>
    public class ConfigValue
    {
        public ConfigValue(string value) { StringValue = value ?? ""; }
        public string StringValue { get; private set; }
    }

    public static class FirebaseRemoteConfig
    {
        /// <summary>The setting: path of the JSON object file a fetch reads.</summary>
        public const string FileVariable = "REMOTE_CONFIG_FILE";

        private static readonly object gate = new object();
        private static Dictionary<string, object> defaults = new Dictionary<string, object>();
        private static Dictionary<string, string> fetched;
        private static Dictionary<string, string> activated = new Dictionary<string, string>();
        private static ConfigInfo info = NewInfo();

        private static ConfigInfo NewInfo()
        {
            return new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending, LastFetchFailureReason = FetchFailureReason.Invalid };
        }

        public static ConfigInfo Info { get { lock (gate) return info; } }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (gate) defaults = values == null ? new Dictionary<string, object>() : new Dictionary<string, object>(values);
        }

        /// <summary>Reads the file now; the task is already complete (or faulted with the reason).</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored, so every call reads the file again. Firebase instead
            // keeps serving its cached values until they are older than the given expiration.
            Dictionary<string, string> values;
            try { values = ReadFile(); }
            catch (Exception e)
            {
                lock (gate)
                {
                    fetched = null;
                    info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
                }
                return Task.FromException(e is InvalidOperationException ? e : new InvalidOperationException("Remote config fetch failed: " + e.Message, e));
            }
            lock (gate)
            {
                fetched = values;
                info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, LastFetchFailureReason = FetchFailureReason.Invalid };
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> ReadFile()
        {
            string path = Environment.GetEnvironmentVariable(FileVariable);
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException("Remote config fetch failed: " + FileVariable + " is not set.");
            if (!File.Exists(path))
                throw new InvalidOperationException("Remote config fetch failed: no file at " + path + ".");
            var values = new Dictionary<string, string>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new InvalidOperationException("Remote config fetch failed: " + path + " does not hold a JSON object.");
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            }
            return values;
        }

        /// <summary>Makes the last successful fetch the live values; false when there was none new.</summary>
        public static bool ActivateFetched()
        {
            lock (gate)
            {
                if (fetched == null) return false;
                activated = fetched;
                fetched = null;
                return true;
            }
        }

        /// <summary>The defaults' keys in their order, then the activated keys not among them.</summary>
        public static IEnumerable<string> Keys
        {
            get { lock (gate) return defaults.Keys.Concat(activated.Keys.Where(k => !defaults.ContainsKey(k))).ToList(); }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (gate)
            {
                string s;
                if (key != null && activated.TryGetValue(key, out s)) return new ConfigValue(s);
                object d;
                if (key != null && defaults.TryGetValue(key, out d) && d != null)
                    return new ConfigValue(d is bool ? ((bool)d ? "true" : "false") : Convert.ToString(d, CultureInfo.InvariantCulture));
                return new ConfigValue("");
            }
        }

        /// <summary>Stand-in only: forgets defaults, fetched and activated values and the fetch status.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                defaults = new Dictionary<string, object>();
                fetched = null;
                activated = new Dictionary<string, string>();
                info = NewInfo();
            }
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            // The event is only written to the log. Firebase Analytics would record it and send it
            // to its service.
            UnityEngine.Debug.Log("FirebaseAnalytics.LogEvent " + name);
        }
    }
}
