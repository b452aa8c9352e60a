// Stand-in for the game engine's objects and their lifecycle: only what the project and the example call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine holds.
    /// </summary>
    public class Object
    {
        static readonly List<Component> s_live = new List<Component>();

        public string name { get; set; }

        /// <summary>
        /// The first live component of the type, active or not.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in s_live)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Calls OnDisable (when its object is active) and OnDestroy, then drops the component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Component c = obj as Component;
            if (c == null || !s_live.Contains(c))
                return;
            if (c.gameObject.activeSelf)
                c.Call("OnDisable");
            c.Call("OnDestroy");
            s_live.Remove(c);
            c.gameObject.m_components.Remove(c);
        }

        internal static void Register(Component c) { s_live.Add(c); }

        internal static bool IsLive(Component c) { return s_live.Contains(c); }

        /// <summary>
        /// Calls the parameterless method of that name, private or public, declared on the type or a
        /// base type.
        /// </summary>
        internal void Call(string methodName)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A position in the scene: a type only.
    /// </summary>
    public class Transform : Object { }

    /// <summary>
    /// A part of a game object.
    /// </summary>
    public class Component : Object
    {
        internal bool m_awake;

        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// Calls the method of that name on every component of this component's object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in new List<Component>(gameObject.m_components))
                c.Call(methodName);
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    /// <summary>
    /// A data asset.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    /// <summary>
    /// An object in the scene that holds components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        bool m_active = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        public bool activeSelf { get { return m_active; } }

        /// <summary>
        /// Creates the component; on an active object it then wakes and is enabled.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            c.name = name;
            m_components.Add(c);
            Register(c);
            if (m_active)
                Wake(c);
            return c;
        }

        /// <summary>
        /// Activating wakes the components not yet awake and enables each; deactivating disables each.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == m_active)
                return;
            m_active = value;
            foreach (Component c in new List<Component>(m_components))
            {
                if (value)
                    Wake(c);
                else
                    c.Call("OnDisable");
            }
        }

        static void Wake(Component c)
        {
            if (!c.m_awake)
            {
                c.m_awake = true;
                c.Call("Awake");
            }
            if (IsLive(c))
                c.Call("OnEnable");
        }
    }
}
