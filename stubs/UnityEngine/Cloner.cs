// Stand-in for the Unity engine (UnityEngine): Instantiate's deep copy of a hierarchy, with the references inside
// the copy pointing at the copy's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();     // a value not copied: the clone keeps its own

        internal static GameObject Clone(GameObject source)
        {
            if (source is null || source.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject clone = CloneNode(source, null, map, sources);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;

            foreach (Component c in sources)
                CopyFields(c, (Component)map[c], map);

            // Awake at once on the clone's active behaviours, as Unity.
            if (PlayerLoop.ActiveInScene(clone))
                PlayerLoop.AwakeTree(clone);
            return clone;
        }

        static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent is not null)
                dst.transform.SetParentRaw(parent);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            dst.m_Active = src.m_Active;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in src.transform.children)
                if (!child.destroyed)
                    CloneNode(child.gameObject, dst.transform, map, sources);
            return dst;
        }

        // Fields declared below Component/Behaviour/MonoBehaviour, public and private, plus enabled.
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclared(t, src, dst, map);
            if (src is Behaviour b)
                ((Behaviour)dst).m_Enabled = b.m_Enabled;
        }

        static void CopyDeclared(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(t))
            {
                object v = Map(f.GetValue(src), map);
                if (!ReferenceEquals(v, Skip))
                    f.SetValue(dst, v);
            }
        }

        // Instance fields a copy carries: not [NonSerialized], not compiler-generated, not delegates.
        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out FieldInfo[] fields))
                return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            // Private fields are copied as well as public ones, unlike Unity, whose Instantiate
            // carries only public and [SerializeField] fields and leaves the copy's other private
            // fields at their defaults.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.Name.Contains('<') && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    list.Add(f);
            return fieldCache[t] = list.ToArray();
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v is null)
                return null;
            if (v is Object uo)
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            Type t = v.GetType();
            if (t.IsValueType || v is string)
                return v;
            if (v is Array arr)
            {
                if (arr.Rank != 1)
                    return Skip;
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = Map(arr.GetValue(i), map);
                    copy.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = Map(item, map);
                    copy.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return copy;
            }
            if (map.TryGetValue(v, out object done))
                return done;
            // A plain class of the game or a stand-in (e.g. NGUI's EventDelegate): a new one with mapped fields.
            if (t.IsClass && t.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t))
            {
                // Any class of this assembly is copied here, whether or not it is [Serializable],
                // and one instance shared by several fields maps to one shared copy; Unity copies
                // only [Serializable] plain classes and gives each field its own copy.
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    CopyDeclared(bt, v, copy, map);
                return copy;
            }
            return Skip;    // other system types (dictionaries, connections): not serialized, as in Unity
        }
    }
}
