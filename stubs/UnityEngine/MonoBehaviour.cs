// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the game's scripts, with coroutines and their yields.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    // Awake, Start and Update are found by name (any visibility) and called by PlayerLoop.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName);
            if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        // Stops only the coroutines started by that name, as in Unity.
        public void StopCoroutine(string methodName)
        {
            if (methodName != null)
                PlayerLoop.StopCoroutines(this, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }
    }

    public class YieldInstruction
    {
    }

    // Resumes once that much simulated time has passed, and at least one frame later.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // A running coroutine.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal double resumeAt;
        internal int resumeFrame;

        internal Coroutine() { }
    }
}
