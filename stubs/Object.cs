// Stand-in for the engine (Unity is not to be had here): objects, components and the transform
// hierarchy that the scripts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

        // A copy of a GameObject, or of a component's object, with its components, named "X(Clone)".
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            // Only the source's own components are copied, and shallowly. Its child objects are
            // left out, although Unity copies them too, and reference fields point to the same
            // objects as the original's.
            foreach (Component component in source.components.Skip(1))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (Frame.spawned != null)
                Frame.spawned(copy);
            return original is GameObject ? (T)(Object)copy : copy.GetComponent<T>();
        }

        // Takes effect at the end of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t = 0)
        {
            Frame.doomed[obj] = Time.time + t;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Frame.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are included too. Unity's GetComponentsInChildren leaves them out
            // by default.
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        // Calls the method of that name on each of this object's MonoBehaviours, private ones too.
        public void SendMessage(string methodName, object value)
        {
            // A behaviour without the method is skipped silently. Unity, by default, reports an
            // error when no receiver is found.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                Frame.Call(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the named coroutine up to its first yield now, the rest in the frames to come.
        public void StartCoroutine(string methodName, object value)
        {
            Frame.Advance(new Frame.Routine { owner = this, steps = (IEnumerator)Frame.Call(this, methodName, value) });
        }
    }

    public enum Space { Self }

    public class Transform : Component
    {
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        // Set, it keeps the child where it stands in the world.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
    }
}
