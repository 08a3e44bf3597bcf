// Stand-in for UnityEngine's GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform: the hierarchy,
// active state, and the lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy) called as the engine calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal SceneData m_scene;
        internal bool m_isAsset;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            PlaceAsRoot(null);
            foreach (Type type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_transform = (Transform)CreateComponent(rectTransform ? typeof(RectTransform) : typeof(Transform));
            s_all.Add(this);
        }

        /// <summary>Host-side: a prefab asset, outside every scene; it gets no lifecycle and is not found by Find.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false) { m_isAsset = true };
        }

        public Transform transform => m_transform;
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only 0 to 31 and reports an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set as the tag here, while Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_activeSelf;
        public GameObject gameObject => this;
        public Scene scene => new Scene(Root.m_scene);

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.gameObject.m_activeSelf || t.gameObject.m_destroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        GameObject Root => m_transform.root.gameObject;

        internal bool IsLive => activeInHierarchy && !Root.m_isAsset && Root.m_scene != null && !Root.m_scene.building;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasLive = IsLive;
            m_activeSelf = value;
            OnHierarchyChanged(wasLive);
        }

        #region Components

        internal Component CreateComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = CreateComponent(type);
            if (IsLive && component is MonoBehaviour behaviour)
            {
                behaviour.Wake();
            }
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject gameObject, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(gameObject.m_components.OfType<T>());
            foreach (Transform child in gameObject.m_transform.m_children)
            {
                Collect(child.gameObject, found, includeInactive);
            }
        }

        /// <summary>
        /// This walks every ancestor whether active or not, while Unity's overload without
        /// includeInactive returns only components on active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                T component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default;
        }

        internal void RemoveComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.Disable();
                behaviour.Dispose();
            }
            m_components.Remove(component);
            component.MarkDestroyed();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.m_destroyed)
                {
                    received |= behaviour.Call(methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// This compares the whole name, while Unity reads a slash in the name as a path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => s_all.FirstOrDefault(g => g.IsLive && g.name == name);

        #endregion

        #region Lifecycle

        internal void PlaceAsRoot(Transform parent)
        {
            if (parent != null)
            {
                m_transform.AttachTo(parent);
                return;
            }
            m_scene = SceneManager.SceneForNewObjects();
            m_scene.roots.Add(this);
        }

        internal void OnHierarchyChanged(bool wasLive)
        {
            bool isLive = IsLive;
            if (!wasLive && isLive)
            {
                Activate();
            }
            else if (wasLive && !isLive)
            {
                Deactivate();
            }
        }

        internal void Activate()
        {
            foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToArray())
            {
                if (!IsLive)
                {
                    return;
                }
                behaviour.Wake();
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf && IsLive)
                {
                    child.gameObject.Activate();
                }
            }
        }

        void Deactivate()
        {
            foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Disable();
                Application.StopRoutines(c => c.owner == behaviour);
            }
            foreach (AudioSource source in m_components.OfType<AudioSource>())
            {
                source.Stop();
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.Deactivate();
                }
            }
        }

        internal void DestroyHierarchy()
        {
            if (m_destroyed)
            {
                return;
            }
            if (IsLive)
            {
                Deactivate();
            }
            Release();
            m_transform.Detach();
        }

        void Release()
        {
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.gameObject.Release();
            }
            foreach (Component component in m_components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.Dispose();
                }
                component.MarkDestroyed();
            }
            s_all.Remove(this);
            MarkDestroyed();
        }

        #endregion
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (this is MonoBehaviour behaviour && behaviour.m_awoken && gameObject.IsLive)
                {
                    if (value)
                    {
                        behaviour.Enable();
                    }
                    else
                    {
                        behaviour.Disable();
                    }
                }
            }
        }

        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_awake = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableCalled;

        internal bool Runs => m_started && m_enabled && !m_destroyed && gameObject.IsLive;

        internal void Wake()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                s_awake.Add(this);
                Call("Awake");
            }
            if (m_enabled && !m_enableCalled && !m_destroyed && gameObject.IsLive)
            {
                Enable();
            }
        }

        internal void Enable()
        {
            m_enableCalled = true;
            Call("OnEnable");
            if (!m_started && !s_toStart.Contains(this))
            {
                s_toStart.Add(this);
            }
        }

        internal void Disable()
        {
            if (m_enableCalled)
            {
                m_enableCalled = false;
                Call("OnDisable");
            }
        }

        internal void Dispose()
        {
            if (m_awoken && !m_destroyed)
            {
                Call("OnDestroy");
            }
            Application.StopRoutines(c => c.owner == this);
            Application.CancelInvokes(this, null);
            s_awake.Remove(this);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                s_methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Calls a message by name, as the engine does; an exception is logged and the frame goes on.</summary>
        internal bool Call(string name, object value = null)
        {
            MethodInfo method = FindMethod(GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
            return true;
        }

        #region Coroutines and Invoke

        public Coroutine StartCoroutine(IEnumerator routine) => Application.StartRoutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = FindMethod(GetType(), methodName);
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return Application.StartRoutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Application.StopRoutines(c => c.owner == this && c.root == routine);

        public void StopCoroutine(Coroutine routine) => Application.StopRoutines(c => c == routine);

        public void StopCoroutine(string methodName) => Application.StopRoutines(c => c.owner == this && c.methodName == methodName);

        public void StopAllCoroutines() => Application.StopRoutines(c => c.owner == this);

        public void Invoke(string methodName, float time) => Application.ScheduleInvoke(this, methodName, time);

        public void CancelInvoke() => Application.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => Application.CancelInvokes(this, methodName);

        #endregion
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws UnityException.
        /// </summary>
        public Transform GetChild(int index) => m_children[index];

        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? point : m_parent.InverseTransformPoint(point)) - m_localPosition);
            return new Vector3(local.x / m_localScale.x, local.y / m_localScale.y, local.z / m_localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// No check here stops a transform from being parented to itself or to one of its
        /// descendants, which Unity refuses.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            GameObject go = gameObject;
            bool wasLive = go.IsLive;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            GameObject oldRoot = root.gameObject;
            SceneData scene = oldRoot.m_scene;
            bool asset = oldRoot.m_isAsset;
            Detach();
            if (newParent != null)
            {
                AttachTo(newParent);
            }
            else
            {
                go.m_scene = scene;
                go.m_isAsset = asset;
                scene?.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_parent == null ? Vector3.one : m_parent.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
            go.OnHierarchyChanged(wasLive);
        }

        internal void AttachTo(Transform newParent)
        {
            m_parent = newParent;
            newParent.m_children.Add(this);
            gameObject.m_scene = null;
            gameObject.m_isAsset = false;
        }

        internal void Detach()
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent = null;
            }
            else
            {
                gameObject.m_scene?.roots.Remove(gameObject);
                gameObject.m_scene = null;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// The rect has a public setter here, while in Unity RectTransform.rect is read-only and
        /// computed from the anchors, offsets and pivot.
        /// </summary>
        public Rect rect { get; set; }
    }
}
