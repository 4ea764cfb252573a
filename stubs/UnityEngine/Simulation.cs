// Stands in for the Unity engine: the player loop on a simulated clock, and the driver through which
// whoever plays the player's part (the start and the tests) starts a scene, steps its frames, gives
// it keys and touches, and hears what it shows, plays and logs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public interface ISimulationListener
    {
        void TextChanged(UI.Text text);
        void SoundStarted(AudioSource source, AudioClip clip, float volume);
        void Logged(string line);
    }

    public static class Simulation
    {
        public const float frame_step_s = 0.02f;

        public static ISimulationListener listener;
        public static Audio.AudioMixerSnapshot snapshot; // the last one transitioned to

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Component> scene_components = new List<Component>();
        internal static List<Object> destroy_queue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<string> gizmos;
        internal static bool loading;

        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        // Builds a scene (nothing awakes while it is built), then runs every Awake, then the first
        // frame, whose Starts come first.
        public static void StartScene(Action build, ISimulationListener scene_listener = null)
        {
            roots.Clear();
            behaviours.Clear();
            destroy_queue.Clear();
            coroutines.Clear();
            listener = scene_listener;
            snapshot = null;
            Time.set_frame(0);
            Input.reset();
            // Seeding with 1 for every scene makes random sequences repeat from run to run. Unity
            // picks a different seed on each launch.
            Random.seed(1);
            Resources.reset();
            AudioSource.starting.Clear();

            loading = true;
            build();
            loading = false;
            foreach (var component in scene_components.ToArray())
                if (in_scene(component.gameObject))
                    component.awake();
            scene_components.Clear();
            run_frame();
        }

        public static void Step()
        {
            Time.set_frame(Time.frameCount + 1);
            run_frame();
        }

        // One frame: input, pending Starts, Update, coroutines, LateUpdate, then the frame's destroys.
        static void run_frame()
        {
            Input.next_frame();
            run_starts();
            send_all("Update");
            foreach (var coroutine in coroutines.ToArray())
                if (coroutine.owner && Time.frameCount >= coroutine.resume_frame && Time.time >= coroutine.resume_time_s)
                    coroutine.resume();
            send_all("LateUpdate");
            end_frame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frame_step_s);
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void PressKey(KeyCode key)
        {
            Input.pressed.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.pressed.Remove(key);
        }

        // Touches in screen pixels, y up; each takes effect at the next frame.
        public static int TouchDown(Vector2 position)
        {
            var finger = new Input.Finger { id = Input.next_finger_id++, position = position };
            Input.fingers.Add(finger);
            return finger.id;
        }

        public static void TouchMove(int finger_id, Vector2 position)
        {
            Input.find_finger(finger_id).position = position;
        }

        public static void TouchUp(int finger_id)
        {
            Input.find_finger(finger_id).lifted = true;
        }

        // What OnDrawGizmos draws, as the editor's scene view would call it.
        public static List<string> DrawGizmos()
        {
            gizmos = new List<string>();
            foreach (var behaviour in behaviours.ToArray())
                send(behaviour, "OnDrawGizmos");
            var drawn = gizmos;
            gizmos = null;
            return drawn;
        }

        internal static void added(Component component)
        {
            if (loading)
                scene_components.Add(component);
            else
                component.awake();
        }

        internal static void log(string line)
        {
            if (listener != null)
                listener.Logged(line);
        }

        static bool in_scene(GameObject game_object)
        {
            Transform top = game_object.transform;
            while ((object)top.parent_transform != null)
                top = top.parent_transform;
            return roots.Contains(top.gameObject);
        }

        static void run_starts()
        {
            for (bool any = true; any; )
            {
                any = false;
                foreach (var behaviour in behaviours.ToArray())
                    if (!behaviour.started && behaviour && behaviour.enabled)
                    {
                        behaviour.started = any = true;
                        send(behaviour, "Start");
                    }
            }
        }

        static void send_all(string message)
        {
            foreach (var behaviour in behaviours.ToArray())
                if (behaviour.started && behaviour && behaviour.enabled)
                    send(behaviour, message);
        }

        // Messages are found whatever their visibility, as Unity does.
        internal static void send(MonoBehaviour behaviour, string message)
        {
            string key = behaviour.GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                log("Exception: " + e.InnerException);
            }
        }

        static void end_frame()
        {
            foreach (var obj in destroy_queue.ToArray())
            {
                if (obj is GameObject)
                    ((GameObject)obj).destroy_now();
                else if (!obj.destroyed)
                {
                    var component = (Component)obj;
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
            }
            destroy_queue.Clear();
            behaviours.RemoveAll(behaviour => behaviour.destroyed);
            coroutines.RemoveAll(coroutine => coroutine.owner.destroyed);
            AudioSource.report_started();
        }
    }

    public static class Time
    {
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float deltaTime { get; private set; }

        internal static void set_frame(int frame)
        {
            frameCount = frame;
            // realtimeSinceStartup equals the simulated time here. In Unity it follows the wall
            // clock, whatever the time scale or frame rate.
            time = realtimeSinceStartup = (float)(frame * (double)Simulation.frame_step_s);
            // Every frame after frame 0 lasts exactly frame_step_s, so deltaTime is a constant
            // 0.02 s. In Unity it varies with the real length of each frame.
            deltaTime = frame > 0 ? Simulation.frame_step_s : 0;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only eight keys exist and their numbers are just their order. Unity's KeyCode names
        /// every key with fixed values, for example Space = 32.
        /// </summary>
        Space, Return, UpArrow, DownArrow, LeftArrow, RightArrow, RightShift, F5
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public float radius, radiusVariance, pressure, maximumPossiblePressure, altitudeAngle, azimuthAngle;
    }

    public static class Input
    {
        internal class Finger
        {
            public int id;
            public Vector2 position, last_position;
            public bool began, lifted;
        }

        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static List<Finger> fingers = new List<Finger>();
        internal static int next_finger_id;
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), prev_held = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0];

        internal static void reset()
        {
            pressed.Clear();
            held.Clear();
            prev_held.Clear();
            fingers.Clear();
            touches = new Touch[0];
        }

        internal static Finger find_finger(int id)
        {
            return fingers.Find(finger => finger.id == id);
        }

        internal static void next_frame()
        {
            prev_held = held;
            held = new HashSet<KeyCode>(pressed);

            var frame_touches = new List<Touch>();
            foreach (var finger in fingers.ToArray())
            {
                TouchPhase phase = TouchPhase.Stationary;
                if (!finger.began)
                    phase = TouchPhase.Began;
                else if (finger.lifted)
                    phase = TouchPhase.Ended;
                else if (finger.position.x != finger.last_position.x || finger.position.y != finger.last_position.y)
                    phase = TouchPhase.Moved;
                if (phase == TouchPhase.Ended)
                    fingers.Remove(finger);
                finger.began = true;
                finger.last_position = finger.position;
                // Pressure is fixed at 1 and radius and angles stay 0. On a device with those
                // sensors Unity reports measured values.
                frame_touches.Add(new Touch { fingerId = finger.id, position = finger.position, phase = phase, pressure = 1, maximumPossiblePressure = 1 });
            }
            touches = frame_touches.ToArray();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !prev_held.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !held.Contains(key) && prev_held.Contains(key);
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            // Sends the warning to the listener with a "Warning: " prefix. Unity writes it to the
            // console and log file.
            Simulation.log("Warning: " + message);
        }
    }
}
