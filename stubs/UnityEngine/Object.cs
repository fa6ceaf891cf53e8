// Stands in for UnityEngine.Object: Unity's "a destroyed object equals null",
// Destroy, Instantiate (copies a hierarchy the way Unity's serializer would),
// FindObjectOfType(s) and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public override int GetHashCode() => base.GetHashCode();
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static void Destroy(Object obj) { if (obj) EngineHost.ScheduleDestroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Find(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();
        static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            EngineHost.suspend++;
            try
            {
                root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                root.transform.SetParent(parent, false);
            }
            finally { EngineHost.suspend--; }
            root.Refresh();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.SetActive(src.activeSelf);
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.CopyLocal(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Copies what Unity would serialize: public or [SerializeField] fields of the game's types and
        // every field of the stand-ins' own types; lists, arrays and [Serializable] classes are copied
        // deeply, references to objects inside the copied hierarchy point at their copies.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static bool Serialized(FieldInfo f) => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == typeof(Object).Assembly);

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null stays null here, whereas Unity's serializer fills a null field of a
                // [Serializable] class type with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case string _: return v;
                case Delegate _: return null;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
            }
            var type = v.GetType();
            // A struct is kept whole here, so lists inside it stay shared and object references
            // inside it still point at the originals, whereas Unity serializes a [Serializable]
            // struct field by field.
            if (type.IsValueType || depth > 8) return v;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (!typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0]))
                    foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(Object).Assembly) return v;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
