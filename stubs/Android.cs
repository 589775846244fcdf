// Stand-in for Mono.Android, which needs the Android workload: only the members that the plug-in
// and the other stand-ins call. Logcat is standard error here.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public static class Log
    {
        public static void Verbose(string tag, string msg) { Write('V', tag, msg); }
        public static void Debug(string tag, string msg) { Write('D', tag, msg); }
        public static void Info(string tag, string msg) { Write('I', tag, msg); }
        public static void Warn(string tag, string msg) { Write('W', tag, msg); }
        public static void Error(string tag, string msg) { Write('E', tag, msg); }

        private static void Write(char priority, string tag, string msg)
        {
            Console.Error.WriteLine($"{priority}/{tag}: {msg}");
        }
    }
}

namespace Android.Content
{
    public class Context { }

    /// <summary>
    /// An action and its extras, the message that one app sends another.
    /// </summary>
    public class Intent
    {
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public string Action { get; }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// A copy of the other intent's action and extras.
        /// </summary>
        public Intent(Intent other) : this(other.Action)
        {
            // Only the action and the extras carry over here. Android's copy constructor also
            // copies the data, type, categories and component.
            foreach (var extra in other.extras)
                extras.Add(extra.Key, extra.Value);
        }

        public Intent PutExtra(string name, object value)
        {
            extras[name] = value;
            return this;
        }

        public object GetExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value : null;
        }
    }
}

namespace Android.App
{
    public static class Application
    {
        /// <summary>
        /// A single empty Context object. It has none of the members of Android's application
        /// context.
        /// </summary>
        public static Content.Context Context { get; } = new Content.Context();
    }
}

namespace Java.Util
{
    public sealed class Locale
    {
        public static readonly Locale Us = new Locale("en-US");

        private readonly string languageTag;

        private Locale(string languageTag)
        {
            this.languageTag = languageTag;
        }

        public string ToLanguageTag()
        {
            return languageTag;
        }
    }

    public sealed class UUID
    {
        private readonly Guid value;

        private UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID RandomUUID()
        {
            return new UUID(Guid.NewGuid());
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
