// Stand-in for the Unity engine: objects, components and transforms. It holds values and sends the
// engine's messages (Awake, OnEnable, OnDisable, Start, Update, ...); it renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Destruction happens at once here, while Unity defers it to the end of the frame. A
        /// Transform, or an Object that is neither a GameObject nor a Component, is left as it is,
        /// where Unity logs an error for a Transform.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool keepOnLoad;
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform by
            // default.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            List<Behaviour> before = ActiveBehaviours();
            active = value;
            Engine.SendActivation(before, ActiveBehaviours(), AllBehaviours());
        }

        internal List<Behaviour> AllBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (Component c in components) if (c is Behaviour b) list.Add(b);
            foreach (Transform child in transform.children.ToArray()) list.AddRange(child.gameObject.AllBehaviours());
            return list;
        }

        List<Behaviour> ActiveBehaviours()
        {
            return activeInHierarchy ? AllBehaviours() : new List<Behaviour>();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b && activeInHierarchy && !Engine.loading) Engine.SendActivation(new List<Behaviour>(), new List<Behaviour> { b }, new List<Behaviour> { b });
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && activeInHierarchy && b.enabled) Engine.Send(b, "OnDisable");
            c.destroyed = true;
            components.Remove(c);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            if (!includeInactive && !activeInHierarchy) return list.ToArray();
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children) list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return list.ToArray();
        }

        internal IEnumerable<Component> Components { get { return components; } }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that was never defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Engine.objects) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Behaviour b in ActiveBehaviours()) if (b.gameObject == this && b.enabled) Engine.Send(b, "OnDisable");
            foreach (Component c in components) { if (c is Behaviour b) Engine.Send(b, "OnDestroy"); c.destroyed = true; }
            destroyed = true;
            if (transform.parent != null) transform.parent.children.Remove(transform);
            Engine.objects.Remove(this);
        }

        public override string ToString() { return name; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.activeInHierarchy && awoken) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName, 0).Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 euler;
        Quaternion rot = Quaternion.identity;
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored. A Transform here keeps only a world position, so nothing
        /// is recomputed, where Unity adjusts the local position, rotation and scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>
        /// Works only under a parent here, since a root object has no sibling list; Unity also
        /// reorders root objects within the scene.
        /// </summary>
        public void SetAsFirstSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        /// <summary>
        /// rotation and localEulerAngles are one value here, with no parent rotation combined,
        /// where Unity keeps world and local rotation apart.
        /// </summary>
        public Quaternion rotation { get { return rot; } set { rot = value; euler = value.eulerAngles; } }

        /// <summary>The engine keeps each angle within 0..360, as Unity reports them.</summary>
        public Vector3 localEulerAngles
        {
            get { return euler; }
            set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); rot = Quaternion.Euler(euler); }
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        public void Translate(Vector3 translation) { position += rot * translation; }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : rot * translation; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type type) { m_Type = type; }
    }
}
