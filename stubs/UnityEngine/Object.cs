// Stands in for the Unity engine: objects, game objects, components and the transform hierarchy.
// Only the members that the scripts and the start call; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string object_name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return object_name; }
            set { object_name = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool a_null = (object)a == null || a.destroyed;
            bool b_null = (object)b == null || b.destroyed;
            if (a_null || b_null)
                return a_null && b_null;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return (object)obj != null && !obj.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj)
                Simulation.destroy_queue.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        // Copies the object's game object with its children and components, points references to
        // objects inside the original at their copies, and awakes the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is GameObject ? (GameObject)(Object)original : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = clone_tree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    copy_fields((Component)pair.Key, (Component)pair.Value, map);
            foreach (var component in copy.GetComponentsInChildren<Component>())
                Simulation.added(component);
            return (T)map[original];
        }

        static GameObject clone_tree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.local_position = source.transform.local_position;
            foreach (var component in source.components)
            {
                if (component is Transform)
                    continue;
                var component_copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.attach(component_copy);
                map[component] = component_copy;
            }
            foreach (var child in source.transform.children)
                clone_tree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // The engine's own components copy all their state; the scripts' components copy what
        // Unity serializes, their public fields.
        static void copy_fields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engine_type = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only the public fields of script types are copied, so a private field marked
                    // SerializeField keeps its default in the copy. Unity copies such a field.
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || (!engine_type && !field.IsPublic))
                        continue;
                    object value = field.GetValue(source);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                        value = mapped;
                    else if (value is Object[])
                    {
                        var array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array.GetValue(i) != null && map.TryGetValue((Object)array.GetValue(i), out mapped))
                                array.SetValue(mapped, i);
                        value = array;
                    }
                    // Values that are neither Objects nor Object arrays, such as string arrays,
                    // lists and curves, are shared by the original and the copy here. In Unity the
                    // copy gets its own.
                    field.SetValue(copy, value);
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are gathered, so asking for GameObject gives an empty array. Unity
            // returns the game objects.
            foreach (var root in Simulation.roots.ToArray())
                foreach (var component in root.GetComponentsInChildren<T>())
                    found.Add(component);
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            attach(transform);
            Simulation.roots.Add(this);
        }

        internal void attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            attach(component);
            Simulation.added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T)
                    return (T)(object)component;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var component in components)
                if (component is T)
                    found.Add((T)(object)component);
            return found.ToArray();
        }

        // The object itself first, then its children depth-first in sibling order.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(GetComponents<T>());
            foreach (var child in transform.children.ToArray())
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal void destroy_now()
        {
            destroyed = true;
            foreach (var component in components)
                component.destroyed = true;
            foreach (var child in transform.children.ToArray())
                child.gameObject.destroy_now();
            transform.SetParent(null, true);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal virtual void awake()
        {
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this field sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        // Runs to the first yield at once.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.resume();
            return coroutine;
        }

        internal override void awake()
        {
            Simulation.behaviours.Add(this);
            Simulation.send(this, "Awake");
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resume_frame;
        internal float resume_time_s;

        internal void resume()
        {
            Simulation.coroutines.Remove(this);
            if (!routine.MoveNext())
                return;
            // Any yielded value other than WaitForSeconds, a nested coroutine or iterator
            // included, waits just one frame here. Unity waits for a nested one to finish.
            var wait = routine.Current as WaitForSeconds;
            resume_frame = Time.frameCount + 1; // never within the same frame
            resume_time_s = wait != null ? Time.time + wait.seconds : 0;
            Simulation.coroutines.Add(this);
        }
    }

    public class Transform : Component
    {
        internal Transform parent_transform;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 local_position;

        public Transform parent
        {
            get { return parent_transform; }
        }

        public Vector3 position
        {
            // Only positions are added, so a parent's rotation and scale never change the world
            // position here, unlike Unity.
            get { return parent_transform ? parent_transform.position + local_position : local_position; }
            set { local_position = parent_transform ? value - parent_transform.position : value; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform new_parent)
        {
            SetParent(new_parent, true);
        }

        // Refuses to put an object under itself or under its own child.
        public void SetParent(Transform new_parent, bool world_position_stays)
        {
            for (Transform t = new_parent; t; t = t.parent_transform)
                if (t == this)
                    return;
            Vector3 world_position = position;
            if ((object)parent_transform != null)
                parent_transform.children.Remove(this);
            else
                Simulation.roots.Remove(gameObject);
            parent_transform = new_parent;
            if (new_parent)
                new_parent.children.Add(this);
            else if (!gameObject.destroyed)
                Simulation.roots.Add(gameObject);
            if (world_position_stays)
                position = world_position;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string child_name)
        {
            // Only direct children with exactly this name are searched here. Unity also takes a
            // slash-separated path such as "a/b".
            foreach (var child in children)
                if (child.name == child_name)
                    return child;
            return null;
        }

        public int GetSiblingIndex()
        {
            return parent_transform ? parent_transform.children.IndexOf(this) : Simulation.roots.IndexOf(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while Unity reorders it among the scene's roots.
            if (!parent_transform)
                return;
            var siblings = parent_transform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }
    }
}
