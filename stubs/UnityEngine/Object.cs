// Stand-in for the Unity engine (UnityEngine): the base of every engine object, with Unity's
// "destroyed equals null" comparison, Destroy, Instantiate and the Find functions.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;        // set at the end of the frame of a Destroy
        internal bool destroyPending;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        // A destroyed object equals null, as in Unity.
        static bool IsNull(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null && other != null)
                return false;
            return this == o;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        // Takes effect at the end of the frame: a GameObject goes with its subtree, a Component is removed.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            obj.destroyPending = true;
            PlayerLoop.pendingDestroy.Add(obj);
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Cloner.Clone(original);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component c)
                go = c.gameObject;
            if (go is not null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // Objects in the scene that are active in hierarchy, roots in scene order, each depth first.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            List<GameObject> nodes = new List<GameObject>();
            foreach (GameObject root in PlayerLoop.SceneRoots)
                root.CollectNodes(nodes, false);
            foreach (GameObject go in nodes)
            {
                if (go is T g)
                    result.Add(g);
                foreach (Component c in go.components)
                    if (!c.destroyed && c is T t)
                        result.Add(t);
            }
            return result.ToArray();
        }
    }
}
