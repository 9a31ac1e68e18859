// Stand-in for the device's Java bridge (AndroidJavaClass/AndroidJavaObject), just far enough that an
// Intent can be built and a chooser "started": what was started is recorded and shown.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<AndroidJavaObject> startedActivities = new List<AndroidJavaObject>();
        public readonly string className;
        public string action;
        public string type;
        public readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            // Returns itself and records only setAction, setType and putExtra; the real class
            // calls the Java method and returns its result.
            if (methodName == "setAction") action = (string)args[0];
            else if (methodName == "setType") type = (string)args[0];
            else if (methodName == "putExtra") extras[(string)args[0]] = args[1];
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity")
            {
                var chooser = (AndroidJavaObject)args[0];
                var intent = (AndroidJavaObject)chooser.extras["android.intent.extra.INTENT"];
                startedActivities.Add(chooser);
                PlayerLoop.Show("share (" + chooser.action + ", " + intent.type + "): " + intent.extras["android.intent.extra.TEXT"]);
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private static readonly Dictionary<string, string> constants = new Dictionary<string, string>
        {
            { "ACTION_SEND", "android.intent.action.SEND" },
            { "EXTRA_TEXT", "android.intent.extra.TEXT" },
        };

        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
            return (T)(object)constants[fieldName];
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            // Ignores methodName and always builds a chooser; the real class calls that static
            // Java method.
            var chooser = new AndroidJavaObject(className);
            chooser.action = "android.intent.action.CHOOSER";
            chooser.extras["android.intent.extra.INTENT"] = args[0];
            chooser.extras["android.intent.extra.TITLE"] = args[1];
            return (T)(object)chooser;
        }
    }
}
