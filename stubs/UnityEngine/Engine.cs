// Stand-in for the Unity engine, which can't run here: the host's side of it (the scene, and one
// call that runs a frame: Start, Update, coroutines, gravity, Destroy), with its time, input and
// debug lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float at;
            public int frame;
        }

        // Runs the routine to its next yield: WaitForSeconds resumes it that much later, null on the next frame.
        internal static void Resume(Routine routine)
        {
            routines.Remove(routine);
            try
            {
                if (!routine.steps.MoveNext()) return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }
            routine.at = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            routine.frame = Time.frameCount;
            routines.Add(routine);
        }

        // What is instantiated during a frame starts on the next one. An exception from a script is
        // printed and the frame goes on. Times due are met with 1e-4 s of slack for float rounding.
        public static void Frame()
        {
            Time.frameCount++;
            Debug.lines.Clear();
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours)
                if (started.Add(behaviour)) Call(behaviour, "Start");
            foreach (MonoBehaviour behaviour in behaviours) Call(behaviour, "Update");
            foreach (Routine routine in routines.ToList())
                if (routine.owner == null) routines.Remove(routine);
                else if (routine.frame < Time.frameCount && routine.at <= Time.time + 1e-4f) Resume(routine);
            foreach (Rigidbody body in objects.Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
            {
                if (body.useGravity) body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
            }
            foreach ((Object obj, float at) in destroys.ToList())
            {
                if (at > Time.time + 1e-4f) continue;
                destroys.Remove((obj, at));
                obj.destroyed = true;
                if (obj is Component component) component.gameObject.components.Remove(component);
                if (obj is GameObject gone)
                {
                    objects.Remove(gone);
                    gone.components.ForEach(c => c.destroyed = true);
                }
            }
            Input.previous = new HashSet<KeyCode>(Input.held);
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        public static void Clear()
        {
            objects.Clear();
            destroys.Clear();
            routines.Clear();
            started.Clear();
            Debug.lines.Clear();
            Input.held.Clear();
            Input.previous.Clear();
            Input.mousePosition = Vector3.zero;
            Time.frameCount = 0;
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        // Each frame is 0.02 s long.
        public static float deltaTime => 0.02f;
        public static float time => frameCount * deltaTime;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode { W, A, S, D, Space, LeftShift, LeftAlt, R, E, Mouse0, Mouse1 }

    // The host sets the mouse position and the keys held in the next frames.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public static class Debug
    {
        // The lines of the current frame; after it, the host reads them.
        public static readonly List<(Vector3 start, Vector3 end)> lines = new List<(Vector3, Vector3)>();
        public static void DrawLine(Vector3 start, Vector3 end) => lines.Add((start, end));
        public static void DrawLine(Vector3 start, Vector3 end, Color color) => DrawLine(start, end);
    }
}
