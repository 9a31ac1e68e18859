// Stand-in for the Unity engine's objects: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour, with Unity's null semantics, Instantiate's copy and the script life cycle.
// It is not Unity's code: it is written from what the game's scripts call (see the README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Returns the name alone, whereas Unity's ToString also appends the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }
        /// <summary>
        /// Empty here: objects are never unloaded with a scene, whereas in Unity this keeps the
        /// object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type) { return PlayerLoop.FindAll(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return PlayerLoop.FindAll(type).ToArray(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, (position, rotation)); }

        private static Object Clone(Object original, (Vector3, Quaternion)? place)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            if (place.HasValue)
            {
                copy.transform.localPosition = place.Value.Item1;
                copy.transform.localAngle = place.Value.Item2.angle;
            }
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            PlayerLoop.Wake(copy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localAngle = source.transform.localAngle;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(added);
                if (component is Behaviour b) ((Behaviour)added).enabledField = b.enabledField;
                map[component] = added;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.AttachTo(copy.transform);
            }
            return copy;
        }

        private static readonly Type[] engineTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        // Copies the fields that Unity serializes: public or [SerializeField], not [NonSerialized].
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && !engineTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsClass && type.IsSerializable && !(value is Delegate) && !type.FullName.StartsWith("System"))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab;
        internal readonly long id;
        private static long nextId;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            id = nextId++;
            Attach(new Transform());
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent ? transform.parent.gameObject.activeInHierarchy : !prefab); }
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            if (component is MonoBehaviour && activeInHierarchy) PlayerLoop.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) PlayerLoop.Wake(this);
            else PlayerLoop.StopCoroutinesUnder(this);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject g in child.gameObject.SelfAndDescendants()) yield return g;
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (GameObject g in SelfAndDescendants().ToList())
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
                {
                    PlayerLoop.Send(b, "OnDestroy");
                }
            }
            foreach (GameObject g in SelfAndDescendants().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                PlayerLoop.objects.Remove(g);
            }
            PlayerLoop.StopCoroutinesUnder(this);
            transform.AttachTo(null);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        internal override void DestroyNow()
        {
            destroyed = true;
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (awoken && this is MonoBehaviour m && gameObject.activeInHierarchy) PlayerLoop.Send(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return PlayerLoop.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(c => c.owner == this && c.root == routine); }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(c => c.owner == this); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal float localAngle;

        public Vector3 localPosition { get; set; }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                float angle = WorldAngle;
                AttachTo(value);
                position = world;
                localAngle = angle - (value ? value.WorldAngle : 0f);
            }
        }

        internal void AttachTo(Transform newParent)
        {
            if (parentTransform) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent) newParent.children.Add(this);
        }

        internal float WorldAngle { get { return localAngle + (parentTransform ? parentTransform.WorldAngle : 0f); } }

        public Vector3 position
        {
            get { return parentTransform ? parentTransform.position + Turn(localPosition, parentTransform.WorldAngle) : localPosition; }
            set { localPosition = parentTransform ? Turn(value - parentTransform.position, -parentTransform.WorldAngle) : value; }
        }

        public Vector3 eulerAngles
        {
            // Only the z angle is tracked, so x and y always read 0, whereas Unity keeps all three
            // axes.
            get { return new Vector3(0f, 0f, ((WorldAngle % 360f) + 360f) % 360f); }
            set { localAngle = value.z - (parentTransform ? parentTransform.WorldAngle : 0f); }
        }

        public Quaternion rotation
        {
            get { return new Quaternion(eulerAngles.z); }
            set { eulerAngles = value.eulerAngles; }
        }

        /// <summary>
        /// xAngle and yAngle are ignored and only the z turn is applied, whereas Unity rotates
        /// about all three axes.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) { localAngle += zAngle; }

        // Turns about z; quarter turns are exact so that blocks land on whole cells.
        private static Vector3 Turn(Vector3 v, float degrees)
        {
            float a = ((degrees % 360f) + 360f) % 360f;
            float cos, sin;
            if (a % 90f == 0f)
            {
                int quarter = (int)(a / 90f);
                cos = new[] { 1f, 0f, -1f, 0f }[quarter];
                sin = new[] { 0f, 1f, 0f, -1f }[quarter];
            }
            else
            {
                cos = (float)Math.Cos(a * Math.PI / 180.0);
                sin = (float)Math.Sin(a * Math.PI / 180.0);
            }
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
