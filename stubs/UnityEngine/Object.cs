// Stands in for the Unity engine's Object and GameObject: naming, the component list, cloning
// and delayed destruction, with only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Set by Destroy. Unity would remove the object after the delay, at a frame's end;
        /// the stand-in runs no such frame, so the object stays where it is.</summary>
        public bool destroyed { get; private set; }

        public static void Destroy(Object obj, float t = 0f)
        {
            obj.destroyed = true;
        }

        /// <summary>
        /// Clones original with the whole hierarchy below it, as a child of parent keeping the
        /// original's local position. Each component is a new instance of its type with the public
        /// fields that Unity serializes copied: values, strings, and references to engine objects
        /// or lists of them, where a reference into the cloned hierarchy points at its clone.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(original, clones);
            clone.name = original.name + "(Clone)";
            clone.transform.parent = parent;
            foreach (KeyValuePair<Object, Object> pair in clones)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, clones);
                }
            }
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> clones)
        {
            GameObject clone = new GameObject(original.name);
            clones[original] = clone;
            foreach (Component component in original.GetComponents<Component>())
            {
                clones[component] = component is Transform ? clone.transform : clone.AddComponent(component.GetType());
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CloneHierarchy(original.transform.GetChild(i).gameObject, clones).transform.parent = clone.transform;
            }
            return clone;
        }

        private static void CopyFields(Object original, Object clone, Dictionary<Object, Object> clones)
        {
            foreach (FieldInfo field in original.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(original);
                Type type = field.FieldType;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    field.SetValue(clone, Remap((Object)value, clones));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                    && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
                {
                    IList list = null;
                    if (value != null)
                    {
                        list = (IList)Activator.CreateInstance(type);
                        foreach (Object item in (IList)value)
                        {
                            list.Add(Remap(item, clones));
                        }
                    }
                    field.SetValue(clone, list);
                }
                else if (type.IsValueType || type == typeof(string))
                {
                    field.SetValue(clone, value);
                }
            }
        }

        private static Object Remap(Object value, Dictionary<Object, Object> clones)
        {
            return value != null && clones.TryGetValue(value, out Object clone) ? clone : value;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }
    }
}
