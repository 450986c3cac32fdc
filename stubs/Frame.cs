// Stand-in for the engine (Unity is not to be had here): time, tilt input, curves and waits, and
// Frame, the stand-in's own frame step (not a Unity type), which plays the engine's loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// A field that any code can set, which is how Scene feeds tilt. In Unity it is read-only
        /// and comes from the device.
        /// </summary>
        public static Vector3 acceleration;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The ease-in-out curve between two keys, clamped to their values outside them.
    public class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            float t = Mathf.Clamp((time - timeStart) / (timeEnd - timeStart), 0, 1);
            return valueStart + (valueEnd - valueStart) * t * t * (3 - 2 * t);
        }
    }

    public static class Frame
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeAt;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<Object, float> doomed = new Dictionary<Object, float>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        // Told of each object that Instantiate makes.
        public static System.Action<GameObject> spawned;

        // One frame: the clock, Start once then Update on each active MonoBehaviour, the bodies,
        // the coroutines, then the Destroys that are due.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] behaviours = objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled).ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => started.Add(b)).ToArray())
                Call(behaviour, "Start");
            foreach (MonoBehaviour behaviour in behaviours)
                Call(behaviour, "Update");
            // Bodies move once a frame, after Update and by the frame's deltaTime. Unity moves
            // them in its fixed steps, which come before Update.
            foreach (Rigidbody body in objects.SelectMany(o => o.components.OfType<Rigidbody>()).ToArray())
                body.Move(deltaTime);
            // The array is taken after Update, so a coroutine started in Update that yields null
            // or a zero wait is advanced again in this same frame. Unity resumes it in the next
            // frame.
            foreach (Routine routine in routines.ToArray())
            {
                if (!routine.owner)
                    routines.Remove(routine);
                else if (Time.time >= routine.resumeAt)
                    Advance(routine);
            }
            foreach (Object obj in doomed.Keys.Where(o => doomed[o] <= Time.time).ToArray())
            {
                doomed.Remove(obj);
                Remove(obj);
            }
        }

        // Destroys every object now, sets the clock back to 0 and the tilt level, for a new scene.
        public static void Reset()
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToArray())
                Remove(o);
            doomed.Clear();
            routines.Clear();
            started.Clear();
            Time.time = 0;
            Input.acceleration = Vector3.zero;
        }

        internal static object Call(object target, string methodName, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method == null ? null : method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Advance(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.steps.MoveNext())
                return;
            WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
            routine.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
            routines.Add(routine);
        }

        private static void Remove(Object obj)
        {
            if (!obj)
                return;
            obj.destroyed = true;
            GameObject gameObject = obj as GameObject;
            if (gameObject == null)
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
                return;
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
                Remove(child.gameObject);
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>())
                Call(behaviour, "OnDestroy");
            foreach (Component component in gameObject.components)
                component.destroyed = true;
            gameObject.transform.parent = null;
            objects.Remove(gameObject);
        }
    }
}
