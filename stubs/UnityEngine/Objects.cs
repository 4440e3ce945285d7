// Plain stand-in for part of Unity's engine: objects, components, the transform hierarchy,
// behaviours and the serialization attributes. No rendering, layout or physics; every object is UI,
// so its transform is a RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Unity's attribute also takes two or three types (m_Type1 and m_Type2); this stub keeps
        /// one, and AddComponent reads only that one.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    /// <summary>
    /// Unlike Unity's Object, this stub has no overloaded == or implicit bool conversion, so an
    /// object after Destroy still compares unequal to null and can still be used.
    /// </summary>
    public class Object
    {
        private string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        /// <summary>
        /// The copy keeps its local position under parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        /// <summary>
        /// Done at once: a game object is detached from its parent and the scene and deactivated
        /// (its behaviours' coroutines stop); a component is removed from its object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                go.Destroy();
            }
            var component = obj as Component;
            // A Transform is taken out of the component list here like any other component, while
            // the object's transform property still returns it; Unity refuses to destroy a
            // Transform and logs an error.
            if (component != null && component.gameObject != null)
            {
                component.gameObject.RemoveComponent(component);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }
    }

    public sealed class GameObject : Object
    {
        internal bool active = true;
        private Transform transformRef;
        internal readonly List<Component> components = new List<Component>();
        internal bool prefabRoot;
        internal bool destroyed;

        public GameObject(string name) : this(name, true)
        {
            EngineHost.AddRoot(this);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform)
            {
                Attach(new RectTransform());
            }
        }

        public Transform transform { get { return transformRef; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transformRef.parent == null || transformRef.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            EngineHost.ActiveChanged(this, was);
        }

        internal void Attach(Component component)
        {
            components.Add(component);
            component.owner = this;
            if (transformRef == null && component is Transform)
            {
                transformRef = (Transform)component;
            }
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                EngineHost.StopCoroutines(behaviour);
            }
        }

        internal void Destroy()
        {
            if (destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            transformRef.Detach();
            destroyed = true;
            active = false;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds first what the type's [RequireComponent] names and the object lacks. A component
        /// added to an object in the running scene gets Awake and OnEnable at once.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return transformRef;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            component.Added();
            EngineHost.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        internal T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var component in components)
            {
                if (component is T)
                {
                    list.Add((T)(object)component);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary>
        /// This object first, then its children depth first in order; only objects active in the
        /// hierarchy unless includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectChildren(this, includeInactive, list);
            }
            return list.ToArray();
        }

        private static void CollectChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (var component in go.components)
            {
                if (component is T)
                {
                    list.Add((T)(object)component);
                }
            }
            foreach (var child in go.transformRef.children)
            {
                if (includeInactive || child.gameObject.active)
                {
                    CollectChildren(child.gameObject, includeInactive, list);
                }
            }
        }

        /// <summary>
        /// This object first, then its parent and so on up.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var node = transformRef; node != null; node = node.parent)
            {
                if (includeInactive || node.gameObject.activeInHierarchy)
                {
                    list.AddRange(node.gameObject.GetComponents<T>());
                }
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        /// <summary>
        /// Called when AddComponent adds this (not on a copy), as the editor does when a component
        /// is added to a scene object.
        /// </summary>
        internal virtual void Added()
        {
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Transform : Component
    {
        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;
        private Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentRef; }
        }

        internal Transform root { get { return parentRef == null ? this : parentRef.root; } }
        public int childCount { get { return children.Count; } }
        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        /// <summary>
        /// Unity's lossyScale is a public read-only property; in this stub it is private and is
        /// used only for the position and SetParent arithmetic.
        /// </summary>
        private Vector3 lossyScale
        {
            get { return parentRef == null ? m_LocalScale : Vector3.Scale(parentRef.lossyScale, m_LocalScale); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? m_LocalRotation : parentRef.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        /// <summary>
        /// The world position through the parents' position, rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get
            {
                return parentRef == null ? m_LocalPosition
                    : parentRef.position + parentRef.rotation * Vector3.Scale(parentRef.lossyScale, m_LocalPosition);
            }
            set
            {
                m_LocalPosition = parentRef == null ? value
                    : Divide(Quaternion.Inverse(parentRef.rotation) * (value - parentRef.position), parentRef.lossyScale);
            }
        }

        private static Vector3 Divide(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x == 0 ? 0 : v.x / scale.x, scale.y == 0 ? 0 : v.y / scale.y, scale.z == 0 ? 0 : v.z / scale.z);
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        /// <summary>
        /// Moves this to the end of newParent's children (or of the scene roots for null). With
        /// worldPositionStays the world position, rotation and scale are kept; otherwise the local
        /// ones.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef)
            {
                return;
            }
            bool was = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Detach();
            Link(newParent);
            if (newParent == null)
            {
                EngineHost.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            EngineHost.ActiveChanged(gameObject, was);
        }

        internal void Link(Transform newParent)
        {
            parentRef = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        internal void Detach()
        {
            if (parentRef != null)
            {
                parentRef.children.Remove(this);
            }
            else
            {
                EngineHost.RemoveRoot(gameObject);
            }
            parentRef = null;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// A child by name, or a descendant by a path of names joined with '/'.
        /// </summary>
        public Transform Find(string n)
        {
            Transform node = this;
            foreach (var part in n.Split('/'))
            {
                node = node.children.Find(child => child.name == part);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public bool IsChildOf(Transform ancestor)
        {
            for (var node = this; node != null; node = node.parentRef)
            {
                if (node == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform this stub does nothing, while Unity's SetSiblingIndex also
            // reorders the scene's root objects.
            if (parentRef != null)
            {
                parentRef.children.Remove(this);
                parentRef.children.Insert(Math.Max(0, Math.Min(index, parentRef.children.Count)), this);
            }
        }
    }

    /// <summary>
    /// No layout is computed. anchoredPosition is the local position's x and y; the size is
    /// sizeDelta plus the anchors' share of the parent's size.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        [SerializeField]
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField]
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        private Vector2 ParentSize
        {
            get
            {
                var parentRect = parent as RectTransform;
                return parentRect == null ? Vector2.zero : parentRect.Size;
            }
        }

        private Vector2 Size
        {
            get { return m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentSize); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// The lower left corner relative to the anchors; setting it moves that corner only.
        /// </summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 shift = value - offsetMin;
                m_SizeDelta = m_SizeDelta - shift;
                anchoredPosition = anchoredPosition + Vector2.Scale(shift, Vector2.one - m_Pivot);
            }
        }

        /// <summary>
        /// The upper right corner relative to the anchors; setting it moves that corner only.
        /// </summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 shift = value - offsetMax;
                m_SizeDelta = m_SizeDelta + shift;
                anchoredPosition = anchoredPosition + Vector2.Scale(shift, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            m_SizeDelta[i] = size - (m_AnchorMax[i] - m_AnchorMin[i]) * ParentSize[i];
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EngineHost.EnabledChanged(this);
                }
            }
        }
    }

    /// <summary>
    /// Gets Awake, OnEnable, Start, Update and OnApplicationFocus by name (see EngineHost).
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        /// <summary>
        /// Runs the routine at once up to its first yield. On an object that is not active in the
        /// running scene it logs an error and runs nothing (returns null).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!EngineHost.IsLive(gameObject))
            {
                Debug.LogError(string.Format(
                    "Coroutine couldn't be started because the the game object '{0}' is inactive!", name));
                return null;
            }
            return EngineHost.Run(this, routine);
        }

        /// <summary>
        /// Stops every coroutine of this behaviour; one that calls this stops at its next yield,
        /// and those started after the call run on.
        /// </summary>
        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineHost.StopCoroutine(routine);
        }
    }
}
