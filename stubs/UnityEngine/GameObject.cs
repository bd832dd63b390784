// Stand-in for the Unity engine (UnityEngine): GameObject, a named node of the hierarchy holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        readonly Transform m_Transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool isAsset;              // PlayerLoop.MarkAsset: a prefab, not in the scene
        internal bool dontDestroyOnLoad;

        // A new GameObject is a scene root.
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            PlayerLoop.roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.gameObject.m_Active)
                        return false;
                return true;
            }
        }

        // Deactivating stops the subtree's coroutines; activating runs Awake on the newly active ones, as Unity.
        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            m_Active = value;
            if (!value)
            {
                List<GameObject> nodes = new List<GameObject>();
                CollectNodes(nodes, true);
                foreach (GameObject go in nodes)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb)
                            PlayerLoop.StopCoroutines(mb, null);
            }
            else if (PlayerLoop.ActiveInScene(this))
            {
                PlayerLoop.AwakeTree(this);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                PlayerLoop.behaviours.Add(mb);
        }

        // Awake is not called here: the next frame's sweep does it.
        public T AddComponent<T>() where T : Component
        {
            // Unlike Unity, which runs Awake inside AddComponent when the GameObject is active,
            // the new behaviour's Awake here waits for the next frame.
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return m_Transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    result.Add(t);
            return result.ToArray();
        }

        // Calls the method on every MonoBehaviour of this object (disabled ones too); inactive objects get nothing.
        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed)
                    continue;
                MethodInfo m = PlayerLoop.FindMethod(mb.GetType(), methodName);
                if (m is null)
                    continue;
                received = true;
                PlayerLoop.Call(mb, m);
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Depth-first list of this subtree; without includeInactive it stops at inactive objects.
        internal void CollectNodes(List<GameObject> nodes, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            AddNodes(nodes, includeInactive);
        }

        void AddNodes(List<GameObject> nodes, bool includeInactive)
        {
            if (!includeInactive && !m_Active)
                return;
            nodes.Add(this);
            foreach (Transform child in m_Transform.children.ToArray())
                child.gameObject.AddNodes(nodes, includeInactive);
        }
    }
}
