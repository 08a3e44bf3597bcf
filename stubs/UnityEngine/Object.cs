// Stand-in for UnityEngine.Object, ScriptableObject and Debug: identity, destroyed-reads-as-null, Instantiate (deep clone
// of serialized state with references inside the clone remapped), Destroy, the Find* queries and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate first rebuilds the whole GameObject hierarchy and records every original-to-copy
    /// pair in one map, and only then copies component fields. Because the fields are copied last,
    /// a reference to anything inside the hierarchy resolves to its copy, while a reference to
    /// anything outside it still points at the original.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class Object
    {
        static int s_nextId;
        int m_instanceId = ++s_nextId;
        string m_name = string.Empty;
        internal bool m_destroyed;

        /// <summary>Raised once when the object is destroyed (the event bus unbinds on it).</summary>
        internal event Action Destroyed;

        public virtual string name { get => m_name; set => m_name = value; }

        public int GetInstanceID() => m_instanceId;

        public override int GetHashCode() => m_instanceId;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;

        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => (object)o == null || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        internal void MarkDestroyed()
        {
            if (m_destroyed)
            {
                return;
            }
            m_destroyed = true;
            Action destroyed = Destroyed;
            Destroyed = null;
            destroyed?.Invoke();
        }

        #region Instantiate

        public static Object Instantiate(Object original) => Clone(original, null, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation, null);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, null, null, parent);

        static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            GameObject clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, from.GetType(), map, 0);
                }
            }
            clone.PlaceAsRoot(parent);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            clone.OnHierarchyChanged(false);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform);
            map[source] = clone;
            clone.layer = source.layer;
            clone.m_activeSelf = source.m_activeSelf;
            Transform from = source.transform, to = clone.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rect)
            {
                ((RectTransform)to).rect = rect.rect;
            }
            foreach (Component component in source.m_components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = clone.CreateComponent(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).m_enabled = behaviour.m_enabled;
                }
                map[component] = copy;
            }
            foreach (Transform child in from.m_children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.AttachTo(to);
            }
            return clone;
        }

        static bool IsEngineType(Type type) => type.Namespace != null && type.Assembly == typeof(Object).Assembly;

        static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            if (IsEngineType(field.DeclaringType))
            {
                return true;
            }
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && IsSerializableType(field.FieldType);
        }

        static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
            {
                return IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            // Arrays of arrays and lists of lists also pass this test through the recursion,
            // unlike Unity, which does not serialize nested collections.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && (IsEngineType(type) || type.IsSerializable)) || (type.IsClass && type.IsSerializable);
        }

        static readonly Type[] s_coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && Array.IndexOf(s_coreTypes, t) < 0; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map, depth + 1));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out Object clone) ? clone : unityObject;
            }
            if (depth > 10)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
                }
                return copy;
            }
            if (type.IsValueType)
            {
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, boxed, type, map, depth);
                return boxed;
            }
            // A class value from another assembly comes back as a fresh default-constructed object
            // with none of its fields copied, or as the very same object when it has no public
            // parameterless constructor. Unity instead copies the serialized fields of such
            // Serializable classes into a new instance.
            if (type.Assembly != typeof(Object).Assembly)
            {
                return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : value;
            }
            if (!type.IsSerializable && !IsEngineType(type))
            {
                return null;
            }
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, type, map, depth);
            return instance;
        }

        #endregion

        #region Destroy

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
            {
                return;
            }
            Application.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyHierarchy();
            }
            else if (obj is Component component)
            {
                component.gameObject.RemoveComponent(component);
            }
            else
            {
                obj.MarkDestroyed();
            }
        }

        #endregion

        #region Find

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only components are gathered here, so asking for GameObject gives an empty array, unlike
        /// Unity, which returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject gameObject in GameObject.s_all)
            {
                if (!gameObject.IsLive)
                {
                    continue;
                }
                foreach (Component component in gameObject.m_components)
                {
                    if (component is T match && (!(component is Behaviour behaviour) || behaviour.m_enabled))
                    {
                        found.Add(match);
                    }
                }
            }
            return found.ToArray();
        }

        #endregion
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This stub only constructs the object, unlike Unity, which also runs Awake and OnEnable
        /// on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);

        public static void Log(object message, Object context) => Write(LogType.Log, message, context);

        public static void LogWarning(object message) => Write(LogType.Warning, message, null);

        public static void LogError(object message) => Write(LogType.Error, message, null);

        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);

        /// <summary>
        /// The context object is ignored in this stub.
        /// </summary>
        static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.Log(text, type == LogType.Exception ? text : string.Empty, type);
        }
    }
}
