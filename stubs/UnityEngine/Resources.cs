// Stands in for the Unity engine's Resources: reads Assets/Resources/, where a .wav file is an
// AudioClip named after the file, and holds the prefabs that the start registers under a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        static string folder;

        // The Assets/Resources/ nearest above the working folder, else above the program.
        internal static string Folder
        {
            get
            {
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var dir = new DirectoryInfo(start); folder == null && dir != null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                            folder = Path.Combine(dir.FullName, "Assets", "Resources");
                return folder;
            }
        }

        // A prefab is an asset: it leaves the scene, and only its copies awake.
        public static void Register(string path, GameObject prefab)
        {
            prefab.transform.SetParent(null);
            Simulation.roots.Remove(prefab);
            prefabs[path] = prefab;
        }

        internal static void reset()
        {
            prefabs.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
                return prefab is T ? (T)(Object)prefab : prefab.GetComponent<T>();
            // Only .wav files are read from disk here, as AudioClips. Unity's Resources.Load loads
            // any asset type stored under a Resources folder.
            return load_clip(Path.Combine(Folder, path + ".wav")) as T;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll<Object>(path);
        }

        // What lies under the folder: its sounds, then its prefabs.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*.wav", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var file in files)
                    if (load_clip(file) is T clip)
                        found.Add(clip);
            }
            foreach (var pair in prefabs)
                if (pair.Key.StartsWith(path.TrimEnd('/') + "/") && pair.Value is T)
                    found.Add((T)(Object)pair.Value);
            return found.ToArray();
        }

        // The clip's length comes from the header of its RIFF WAVE file.
        static AudioClip load_clip(string file)
        {
            AudioClip clip;
            if (clips.TryGetValue(file, out clip))
                return clip;
            if (!File.Exists(file))
                return null;
            byte[] data = File.ReadAllBytes(file);
            int channels = 1, rate = 1, bits = 8, data_size = 0;
            for (int at = 12; at + 8 <= data.Length; at += 8 + BitConverter.ToInt32(data, at + 4))
            {
                string chunk = Encoding.ASCII.GetString(data, at, 4);
                if (chunk == "fmt ")
                {
                    channels = BitConverter.ToInt16(data, at + 10);
                    rate = BitConverter.ToInt32(data, at + 12);
                    bits = BitConverter.ToInt16(data, at + 22);
                }
                else if (chunk == "data")
                    data_size = BitConverter.ToInt32(data, at + 4);
            }
            clip = new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = data_size / (float)(channels * (bits / 8) * rate) };
            clips[file] = clip;
            return clip;
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
            // Records a line of text, and only while Simulation.DrawGizmos is collecting. Unity
            // draws the sphere in the scene view.
            if (Simulation.gizmos != null)
                Simulation.gizmos.Add(string.Format("sphere at {0} radius {1:F2} {2}", center, radius, color));
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            if (Simulation.gizmos != null)
                Simulation.gizmos.Add(string.Format("line from {0} to {1} {2}", from, to, color));
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;

        public static Camera main
        {
            // Returns any Camera in the scene. Unity's Camera.main returns only an enabled camera
            // tagged MainCamera.
            get { return Object.FindObjectOfType<Camera>(); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are thrown away. Unity's RangeAttribute keeps them as public fields that
        /// limit the Inspector slider.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public Color color = Color.white;
        string shown = "";

        // Tells the listener each time the text changes; null is kept as empty text.
        public string text
        {
            get { return shown; }
            set
            {
                value = value ?? "";
                if (value == shown)
                    return;
                shown = value;
                if (Simulation.listener != null)
                    Simulation.listener.TextChanged(this);
            }
        }
    }
}
