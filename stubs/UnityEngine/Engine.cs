/*
 * Stand-in for the Unity engine, not the engine itself: its frame loop, clock and coroutines.
 * Engine is not Unity's API but the stand-in's own driver: Step plays one frame and Reset empties
 * the scene, the clock and PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Routine
        {
            public IEnumerator body;
            public int wakeFrame;
            public float wakeTime;
        }

        internal static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static float time;
        private static int frame;

        /// <summary>
        /// Plays one frame: advances the scaled clock, calls Awake then Start where due, Update on
        /// every started behaviour, then resumes the coroutines whose wait is over.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            time += Time.deltaTime;
            frame++;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (awoken.Add(behaviour))
                {
                    Call(behaviour, "Awake");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (started.Contains(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (frame >= routine.wakeFrame && time >= routine.wakeTime)
                {
                    routines.Remove(routine);
                    Run(routine.body);
                }
            }
        }

        public static void Reset()
        {
            scene.Clear();
            routines.Clear();
            awoken.Clear();
            started.Clear();
            time = 0;
            frame = 0;
            Time.timeScale = 1;
            PlayerPrefs.ints.Clear();
        }

        /// <summary>
        /// Runs a coroutine up to its next yield: WaitForSeconds waits on the scaled clock, any other
        /// value waits for the next frame.
        /// </summary>
        internal static void Run(IEnumerator body)
        {
            if (body.MoveNext())
            {
                WaitForSeconds wait = body.Current as WaitForSeconds;
                routines.Add(new Routine { body = body, wakeFrame = frame + 1, wakeTime = wait == null ? 0 : time + wait.seconds });
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in scene.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    behaviours.AddRange(go.components.OfType<MonoBehaviour>());
                }
            }
            return behaviours;
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            behaviour.GetType().GetMethod(message, flags)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
