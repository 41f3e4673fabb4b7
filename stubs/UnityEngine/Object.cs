// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (engine): the object
// tree with its components, Unity's rule that a destroyed object equals null, and Instantiate, which clones a tree
// and copies the serialized fields with references into the tree pointed at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, dying;
        private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// Both calls go to the same engine routine here. In Unity, Destroy waits until after the
        /// current Update loop and only DestroyImmediate removes the object at once.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Clones original's whole GameObject tree (under parent, local place kept; without one, world place
        /// kept); returns the clone's object matching original.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject or a Component can be cloned here. Any other Object, such as a
            // Material, makes this line throw a NullReferenceException, while Unity can clone any
            // Object.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.suspend++;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component component)
                    {
                        foreach (FieldInfo field in SerializedFields(component.GetType()))
                        {
                            field.SetValue(pair.Value, CloneValue(field.GetValue(component), map));
                        }
                    }
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                else
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            }
            finally
            {
                Engine.suspend--;
            }
            Engine.Refresh(clone);
            return (T)(original is GameObject ? clone : map[original]);
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { layer = source.layer, tag = source.tag, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    map[component] = go.Attach((Component)Activator.CreateInstance(component.GetType(), true));
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Transform copy = CloneTree(child.gameObject, map).transform;
                copy.parentTransform = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Unity's serialized fields: public or [SerializeField], of a type Unity serializes.</summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (!serializedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serialized(f.FieldType)));
                }
                serializedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        private static bool Serialized(Type t)
        {
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            // UnityEvent fields are left out, so a clone keeps the events its constructor made.
            // Unity serializes them and copies their persistent listeners into the clone.
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return false;
            return typeof(Object).IsAssignableFrom(t) || t.IsEnum || t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(object);
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                case ValueType _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            // a [Serializable] class: a new one with its serialized fields copied
            Type type = value.GetType();
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in SerializedFields(type))
            {
                field.SetValue(copy, CloneValue(field.GetValue(value), map));
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset;

        public Transform transform { get; private set; }
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = (Transform)Attach(rect ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null ? !asset : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>A UI component turns the Transform into a RectTransform (Unity's rule).</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(UIBehaviour).IsAssignableFrom(type) && !(transform is RectTransform))
            {
                var rect = new RectTransform { parentTransform = transform.parentTransform, localRotation = transform.localRotation, localScale = transform.localScale };
                rect.children.AddRange(transform.children);
                rect.children.ForEach(c => c.parentTransform = rect);
                if (rect.parentTransform != null) rect.parentTransform.children[transform.GetSiblingIndex()] = rect;
                components[components.IndexOf(transform)] = rect;
                rect.gameObject = this;
                rect.localPosition = transform.localPosition;
                transform.destroyed = true;
                transform = rect;
            }
            // The type's RequireComponent and DisallowMultipleComponent attributes are not looked
            // at here. Unity adds the required components first and refuses a second component of
            // a DisallowMultipleComponent type.
            var component = Attach((Component)Activator.CreateInstance(type, true));
            if (component is MonoBehaviour behaviour) Engine.UpdateBehaviour(behaviour);
            return component;
        }

        /// <summary>The active object of that name.</summary>
        public static GameObject Find(string name) => Engine.objects.Find(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>On this object or the nearest parent having one (the caller's objects are active).</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour behaviour) Engine.UpdateBehaviour(behaviour);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, on; // on: OnEnable called without OnDisable since

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(c => c.owner == this);
    }
}
