// Stand-in for the Unity engine (not Unity itself): objects, GameObjects, components and the transform tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private bool m_Destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed, bNull = b is null || b.m_Destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys at once, where Unity defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
                return;
            obj.m_Destroyed = true;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.m_Children.ToList())
                    DestroyImmediate(child.gameObject);
                gameObject.transform.SetParent(null, false);
                s_GameObjects.Remove(gameObject);
                gameObject.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            else if (obj is Component component && component.gameObject != null)
            {
                component.gameObject.m_Components.Remove(component);
            }
        }

        /// <summary>
        /// Does nothing; Unity moves the object to a scene kept across loads, and scene loads here
        /// remove no objects anyway.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Searches only components, so a GameObject type finds nothing, and includes components on
        /// inactive objects; Unity does neither.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            s_GameObjects.ToList().SelectMany(g => g.m_Components).OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        /// <summary>
        /// Only a GameObject can be cloned here, since a component fails the cast, and the copy
        /// keeps the original name without Unity's "(Clone)" suffix.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Clone((GameObject)(Object)original, null);

        private static GameObject Clone(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.m_Components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(clone, field.GetValue(component));
                }
                copy.Attach(clone);
            }
            foreach (var child in original.transform.m_Children)
                Clone(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            s_GameObjects.Add(this);
            Attach(new Transform());
        }

        public Transform transform => (Transform)m_Components[0];
        public bool activeSelf { get; private set; } = true;
        /// <summary>
        /// Only sets the flag; unlike Unity, no OnDisable runs and running coroutines are not
        /// stopped.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Attach((Component)Activator.CreateInstance(componentType));
        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform.m_Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        // Attaches a component and calls its Awake, as Unity does.
        internal Component Attach(Component component)
        {
            component.SetGameObject(this);
            m_Components.Add(component);
            // Awake runs even on an inactive GameObject, and OnEnable and Start are never called,
            // unlike Unity.
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (awake != null)
                {
                    awake.Invoke(component, null);
                    break;
                }
            }
            return component;
        }
    }

    public class Component : Object
    {
        // Private, so that a copy of a component's fields never moves it to another GameObject.
        private GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set => m_GameObject.name = value; }
        internal void SetGameObject(GameObject gameObject) => m_GameObject = gameObject;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Only a flag; no OnEnable or OnDisable is called, as Unity would.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.MoveNext())
                EngineLoop.s_Running.Add(coroutine);
            return coroutine;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Calls no Awake or OnEnable, which Unity calls on a new ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Transform m_Parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : new Vector3(N.Vector3.Transform(value.N, Invert(m_Parent.LocalToWorld())));
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 oldPosition = position, oldScale = lossyScale;
            Quaternion oldRotation = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
                var parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(oldScale.x / parentScale.x, oldScale.y / parentScale.y, oldScale.z / parentScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 point) => new Vector3(N.Vector3.Transform(point.N, LocalToWorld()));
        public Vector3 TransformVector(Vector3 vector) => new Vector3(N.Vector3.TransformNormal(vector.N, LocalToWorld()));

        private N.Matrix4x4 LocalToWorld()
        {
            var local = N.Matrix4x4.CreateScale(localScale.N) * N.Matrix4x4.CreateFromQuaternion(localRotation.N) *
                        N.Matrix4x4.CreateTranslation(localPosition.N);
            return m_Parent == null ? local : local * m_Parent.LocalToWorld();
        }

        private static N.Matrix4x4 Invert(N.Matrix4x4 matrix)
        {
            N.Matrix4x4.Invert(matrix, out var inverse);
            return inverse;
        }
    }
}
