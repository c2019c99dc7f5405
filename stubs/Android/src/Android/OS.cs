// Stand-in for Mono.Android's Android.OS namespace: the members the app's code calls.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    /// <summary>Key/value extras, as an Intent or a saved state carries them (values boxed as Java objects).</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, Java.Lang.Object> _values = new Dictionary<string, Java.Lang.Object>();

        public Bundle() { }
        public Bundle(Bundle other) { PutAll(other); }

        public ICollection<string> KeySet() => _values.Keys.ToList();
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key) is Java.Lang.String s ? s.ToString() : null;
        public int GetInt(string key, int defaultValue) => Get(key) is Java.Lang.Integer i ? i.ToInt32(null) : defaultValue;
        public void PutString(string key, string value) => _values[key] = value == null ? null : new Java.Lang.String(value);
        public void PutInt(string key, int value) => _values[key] = new Java.Lang.Integer(value);
        public void PutAll(Bundle other) { if (other != null) foreach (var kv in other._values) _values[kv.Key] = kv.Value; }
        public void Remove(string key) => _values.Remove(key);
        public override string ToString() => "{" + string.Join(", ", _values.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }

    /// <summary>The stand-in device: an Android 13 phone.</summary>
    public static class Build
    {
        public static string Manufacturer => "QuanoBex";
        public static string Model => "QuanoBex AndroidHost";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Release => "13";
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        S = 31,
        Tiramisu = 33,
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Killing this process hands the end to the host (AndroidHostBridge.ProcessKilled).</summary>
        public static void KillProcess(int pid)
        {
            // Any other pid is ignored here; on Android the call signals that process when the app
            // may kill it.
            if (pid == MyPid()) Android.App.AndroidHostBridge.RaiseProcessKilled();
        }
    }

    public interface IBinder { }
}
