/*
 * Stand-in for GameObject, Component, Behaviour and MonoBehaviour. Every GameObject carries a
 * RectTransform. A placeholder object (one the stand-in made for a missing scene or prefab) grows
 * what the code asks of it: GetComponent of a type it lacks adds that component. Messages (Awake,
 * Start, Update ...) are sent by World's player loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal RectTransform rect;
        [NonSerialized] internal SceneData sceneData;
        [NonSerialized] internal bool placeholder;
        internal bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, World.ActiveScene)
        {
        }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a plain Transform to
            // objects outside the UI.
            rect = new RectTransform { go = this };
            components.Add(rect);
            if (scene != null)
            {
                sceneData = scene;
                scene.roots.Add(rect);
            }
        }

        public Transform transform => rect;

        public GameObject gameObject => this;

        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted, while Unity throws when the tag is not defined in the
            // project's tag list.
            set { m_Tag = value; }
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = rect; t != null; t = t.parentT)
                {
                    if (!t.go.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            World.OnActiveChanged(this, wasActive);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            // A missing component goes to World.Grow instead of giving null as Unity does, so code
            // here can get back a component that Unity would never hand out.
            return World.Grow(this, type);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type && !c.destroyed) return c;
            }
            Type t = World.FindComponentType(type);
            return t == null ? null : World.Grow(this, t);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return World.ComponentsInChildren(this, typeof(T)).Cast<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)World.AddComponent(this, typeof(T), true);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in World.AllObjectsInWorld())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enabledState;
        [NonSerialized] internal int serial;

        public GameObject gameObject => go;

        public Transform transform => go.rect;

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                World.OnEnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return World.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }
}
