// Plain stand-in for the game engine's base objects (UnityEngine.Object, ScriptableObject) and its field serializer; only what the game and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A destroyed object compares equal to null and converts to false, as in the engine.</summary>
    public class Object
    {
        private static int nextId;
        private readonly int instanceId = ++nextId;
        private string m_Name = "";
        internal bool destroyed;
        internal bool destroying;

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : m_Name; }
            set { if (this is Component c && c.go != null) c.go.name = value; else m_Name = value; }
        }

        public int GetInstanceID() { return instanceId; }

        private static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        //---------------------------------------------------------------------------------------------
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serializer.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Serializer.Clone(original, parent);
        }

        /// <summary>Carried out at the end of the frame, or once t seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) EngineHost.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// This stub does nothing. In Unity, DontDestroyOnLoad keeps the target's root GameObject
        /// alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)EngineHost.FindObjectOfType(typeof(T));
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Serializer.CreateObject(type);
            Serializer.Fill(so, type, 0);
            EngineHost.CallMessage(so, "Awake");
            EngineHost.CallMessage(so, "OnEnable");
            return so;
        }
    }

    /// <summary>
    /// The serializer rules the game relies on. A serialized field is an instance field, public or
    /// [SerializeField], not [NonSerialized], not readonly, of a kind the engine serializes.
    /// Built-in components keep their state in such fields, so Instantiate copies it.
    /// </summary>
    internal static class Serializer
    {
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static object CreateObject(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && IsSerializable(f.FieldType))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        private static bool IsSerializable(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && IsSerializable(e);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            string ns = t.Namespace ?? "";
            if (ns.StartsWith("System")) return false;
            if (t.IsValueType && ns.StartsWith("UnityEngine")) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>A plain class or struct whose own fields are serialized one by one.</summary>
        private static bool IsPlain(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !t.IsArray && !IsList(t) && !typeof(UnityEventBase).IsAssignableFrom(t)
                && t != typeof(Gradient) && t != typeof(AnimationCurve)
                && !(t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine"));
        }

        /// <summary>What the engine's serializer leaves in a field that holds nothing.</summary>
        private static object DefaultFor(Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract) return null;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t) || typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(Gradient) || t == typeof(AnimationCurve))
                return CreateObject(t);
            if (!t.IsValueType && depth < MaxDepth)
            {
                object o = CreateObject(t);
                Fill(o, t, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>AddComponent / CreateInstance: null serialized fields get what the engine would put there.</summary>
        internal static void Fill(object target, Type type, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object v = f.GetValue(target);
                if (v == null)
                {
                    v = DefaultFor(f.FieldType, depth);
                    if (v != null) f.SetValue(target, v);
                }
                else if (!f.FieldType.IsValueType && IsPlain(v.GetType()) && depth < MaxDepth)
                    Fill(v, v.GetType(), depth + 1);
            }
        }

        private static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        private static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return DefaultFor(declared, depth);
            if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            // The clone receives a newly created instance of the event's type, so the source
            // event's listeners are not carried over. Unity's Instantiate copies the persistent
            // listeners of a serialized UnityEvent.
            if (v is UnityEventBase) return CreateObject(v.GetType());
            Type t = v.GetType();
            if (!IsPlain(t) && !t.IsArray && !IsList(t)) return v;
            if (v is Array a)
            {
                Type e = t.GetElementType();
                Array n = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), e, map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                var n = (IList)CreateObject(t);
                foreach (object item in (IList)v) n.Add(CopyValue(item, e, map, depth + 1));
                return n;
            }
            if (depth >= MaxDepth) return t.IsValueType ? v : null;
            object copy = t.IsValueType ? v : CreateObject(t);
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }

        //---------------------------------------------------------------------------------------------
        internal static Object Clone(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject)
            {
                var so = (ScriptableObject)CreateObject(original.GetType());
                CopyFields(original, so, original.GetType(), null, 0);
                so.name = original.name + "(Clone)";
                EngineHost.CallMessage(so, "Awake");
                EngineHost.CallMessage(so, "OnEnable");
                return so;
            }
            // This stub can clone only ScriptableObjects, GameObjects and Components and throws
            // for any other Object. Unity's Instantiate also clones other Object types, such as a
            // Material.
            if (!(original is GameObject) && !(original is Component))
                throw new ArgumentException("Cannot instantiate " + original.GetType().Name);

            GameObject src = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);

            Transform ct = copy.transform, st = src.transform;
            if (parent != null)
                ct.SetParentRaw(parent);
            else
            {
                ct.localPosition = st.position;
                ct.localRotation = st.rotation;
            }
            EngineHost.RefreshTree(copy);
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name);
            copy.SetActiveRaw(src.activeSelf);
            copy.layer = src.layer;
            copy.tag = src.tag;
            map[src] = copy;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component cc;
                if (c is Transform)
                {
                    if (c.GetType() != copy.transform.GetType()) copy.ReplaceTransform(c.GetType());
                    cc = copy.transform;
                }
                else
                {
                    cc = (Component)CreateObject(c.GetType());
                    copy.Attach(cc);
                }
                map[c] = cc;
            }
            foreach (Transform child in src.transform.ChildrenSnapshot())
            {
                if (child.gameObject.destroyed) continue;
                CloneTree(child.gameObject, map).transform.SetParentRaw(copy.transform);
            }
            return copy;
        }
    }
}
