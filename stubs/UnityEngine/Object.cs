// Stand-in for the Unity engine (Unity is not available here): the object model.
// Object (destroyed objects compare equal to null), Component, Behaviour, MonoBehaviour, GameObject,
// Transform and ScriptableObject, written from the way the game's code uses them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)StandIn.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)StandIn.Clone(original, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            StandIn.QueueDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            StandIn.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            StandIn.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in StandIn.FindLive(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in StandIn.FindLive(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && !destroyed && owner.activeInHierarchy)
                {
                    if (value) StandIn.Enable(mb); else StandIn.Disable(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableDone;
        internal int guiDepth;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(routine);
            coroutines.Add(c);
            StandIn.Step(this, c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Serialized.Fill(Activator.CreateInstance(type), 0);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        internal bool keep;
        Transform ownTransform;

        /// <summary>
        /// Any int can be stored here, while Unity accepts only layers 0 to 31 and reports an error
        /// for any other value.
        /// </summary>
        public int layer;
        internal string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            ownTransform = new Transform();
            ownTransform.owner = this;
            components.Add(ownTransform);
            if (!asset) StandIn.Register(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parentTransform)
                    if (!t.owner.activeSelfFlag) return false;
                return !isAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            bool after = activeInHierarchy;
            if (before == after || destroyed) return;
            if (after) StandIn.Activate(this); else StandIn.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Serialized.Fill(Activator.CreateInstance(type), 0);
            c.owner = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !isAsset)
            {
                StandIn.behaviours.Add(mb);
                if (StandIn.deferAwake == 0 && activeInHierarchy) StandIn.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            if (!go.activeSelfFlag) return;
            foreach (Component c in go.components)
                if (c is T) list.Add((T)(object)c);
            foreach (Transform child in go.transform.children)
                Collect(child.owner, list);
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = ownTransform; t != null; t = t.parentTransform)
            {
                if (!t.owner.activeInHierarchy && !isAsset) continue;
                foreach (Component c in t.owner.components)
                    if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in StandIn.objects)
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Every primitive gets a BoxCollider in this stub, while Unity picks the collider by
            // shape, for example a SphereCollider for PrimitiveType.Sphere.
            go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = new Vector3(1, 1, 1);
        bool rotated;

        internal Transform()
        {
        }

        internal void CopyLocal(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
            rotated = from.rotated;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (ReferenceEquals(value, parentTransform)) return;
                Vector3 pos = position;
                Quaternion rot = rotation;
                bool wasActive = owner.activeInHierarchy;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                // World position and, where rotations are involved, world rotation survive the
                // reparenting, but localScale is left as it was, so the world scale changes with
                // the new parent's scale; Unity also adjusts localScale to keep the world scale.
                position = pos;
                if (rotated || ChainRotated(parentTransform)) rotation = rot;
                bool active = owner.activeInHierarchy;
                if (wasActive != active && !destroyed)
                {
                    if (active) StandIn.Activate(owner); else StandIn.Deactivate(owner);
                }
            }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        static bool ChainRotated(Transform t)
        {
            for (; t != null; t = t.parentTransform)
                if (t.rotated) return true;
            return false;
        }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : Mul(parentTransform.lossyScale, localScl); }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        internal Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; rotated = true; }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPos;
                Vector3 v = Mul(parentTransform.lossyScale, localPos);
                if (ChainRotated(parentTransform)) v = parentTransform.rotation * v;
                return parentTransform.position + v;
            }
            set
            {
                if (parentTransform == null) { localPos = value; return; }
                Vector3 v = value - parentTransform.position;
                if (ChainRotated(parentTransform)) v = InverseRotate(parentTransform.rotation, v);
                localPos = Div(v, parentTransform.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (!ChainRotated(this)) return Quaternion.identity;
                if (parentTransform == null || !ChainRotated(parentTransform)) return localRot;
                return Combine(parentTransform.rotation, localRot);
            }
            set
            {
                rotated = true;
                if (parentTransform == null || !ChainRotated(parentTransform)) { localRot = value; return; }
                localRot = Combine(Inverse(parentTransform.rotation), value);
            }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform child in t.children)
                    if (child.owner.name == part) { found = child; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = Combine(rotation, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) rotation = Combine(rotation, Quaternion.AngleAxis(angle, axis));
            else rotation = Combine(Quaternion.AngleAxis(angle, axis), rotation);
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.Self) Translate(translation);
            else position = position + translation;
        }

        // The rotation b followed by the rotation a.
        static Quaternion Combine(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        static Vector3 InverseRotate(Quaternion q, Vector3 v)
        {
            return Inverse(q) * v;
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int readyFrame;
        internal float waitUntil;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Unity's serializer never leaves a serialized field of a script null: strings are empty,
    // arrays and lists are empty, serializable classes are made (not nested containers, which it
    // doesn't serialize). Scripts and assets rely on it.
    static class Serialized
    {
        internal static object Fill(object o, int depth)
        {
            // Only public fields are filled, so a private field marked [SerializeField], which
            // Unity serializes, stays null here; nested classes are made only down to depth 7,
            // while Unity's serializer goes down to 10 levels.
            foreach (System.Reflection.FieldInfo f in o.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                Type item = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                if (item != null && (item.IsArray || (item.IsGenericType && item.GetGenericTypeDefinition() == typeof(List<>)) || (t.IsArray && t.GetArrayRank() > 1))) continue;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (depth < 7 && t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(o, Fill(Activator.CreateInstance(t), depth + 1));
            }
            return o;
        }
    }
}
