// A stand-in for the game engine, which these machines lack: objects, components, transforms,
// coroutines and the script attributes, only as far as src/ uses them. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        // destroying: Destroy was called this frame; destroyed: it took effect at the frame's end.
        internal bool destroying, destroyed;
        public string name;

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object obj) => obj != null;
        public override bool Equals(object other) => other is Object obj ? this == obj : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        internal virtual void Kill() => destroying = destroyed = true;

        // An inactive GameObject serves as a template: it gets no messages and is found by no query.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { layer = original.layer, tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.awoken = false;
                copy.components.Add(clone);
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            obj.destroying = true;
            EngineHost.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keptOnLoad = true;

        public static T FindObjectOfType<T>() where T : Object => EngineHost.Live<T>().FirstOrDefault(c => !c.destroying);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool keptOnLoad;
        private bool _active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            EngineHost.objects.Add(this);
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool Live => activeInHierarchy && !destroying;

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            _active = value;
            if (wasActive != activeInHierarchy) SendToAwoken(value ? "OnEnable" : "OnDisable");
        }

        private void SendToAwoken(string message) => components.Where(c => c.awoken).ToList().ForEach(c => EngineHost.Call(c, message));

        public bool CompareTag(string value) => tag == value;
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.objects.FirstOrDefault(o => o.Live && o.tag == tag);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        internal override void Kill()
        {
            if (destroyed) return;
            if (activeInHierarchy) SendToAwoken("OnDisable");
            transform.children.ToList().ForEach(child => child.gameObject.Kill());
            components.ForEach(c => c.Kill());
            transform.parent = null;
            base.Kill();
            EngineHost.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        internal bool Live => !destroying && gameObject.Live;

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Positions follow the parent by translation only; rotation is kept but never applied.
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                var keep = position;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = keep;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
