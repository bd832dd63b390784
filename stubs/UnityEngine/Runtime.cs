// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, the Android bridge (a device stand-in
// that says what was asked) and the inspector attributes.
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Always one thirtieth of a second, while Unity's deltaTime is the measured length of the
        /// last frame.
        /// </summary>
        public static float deltaTime { get { return PlayerLoop.DeltaTime; } }
    }

    // Each message is one line on standard output.
    public static class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message) { Write(message); }
        /// <summary>
        /// Warnings and errors print exactly like Log, with no level or stack trace, while Unity
        /// marks them as warnings or errors in its console.
        /// </summary>
        public static void LogWarning(object message) { Write(message); }
        public static void LogError(object message) { Write(message); }

        static void Write(object message)
        {
            lock (gate)
            {
                Console.Out.WriteLine(Convert.ToString(message));
                Console.Out.Flush();
            }
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // LUDO_OFFLINE=1: no network.
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("LUDO_OFFLINE") == "1"
                    ? NetworkReachability.NotReachable
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>
        /// Always "1.1", while Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version { get { return "1.1"; } }

        // At the end of the frame the scene is destroyed and the start builds that scene again.
        public static void LoadLevel(int index)
        {
            PlayerLoop.pendingLevel = index;
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL, while Unity opens it in the device's browser or handler.
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    // A Java object on the device: calls print `Android: <class>.<method>(<args>)`.
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;

        internal AndroidJavaObject(string className)
        {
            m_ClassName = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            return Result<T>(m_ClassName + "." + fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Print(methodName, args);
            // Any result other than another AndroidJavaObject is the type's default, such as null,
            // 0 or false, while Unity returns what the Java method gave back.
            return Result<T>(m_ClassName + "." + methodName + "()");
        }

        public void Dispose()
        {
        }

        static T Result<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(name);
            return default(T);
        }

        void Print(string methodName, object[] args)
        {
            StringBuilder sb = new StringBuilder("Android: " + m_ClassName + "." + methodName + "(");
            for (int i = 0; args != null && i < args.Length; i++)
            {
                if (i > 0)
                    sb.Append(", ");
                object a = args[i];
                sb.Append(a is null ? "null" : a is bool b ? (b ? "true" : "false") : Convert.ToString(a, CultureInfo.InvariantCulture));
            }
            Debug.Log(sb.Append(")").ToString());
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
