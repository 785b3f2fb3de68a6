// Stands in for the Unity engine's components: Component, Transform (position only, no rotation
// or scale in the maths), MonoBehaviour and Renderer, with only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 forward = new Vector3(0f, 0f, 1f);

        /// <summary>World space: the parent's position plus localPosition.</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>Setting it keeps the world position, as in Unity.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = worldPosition;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>Runs the routine up to its first yield, as Unity does within the call.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            routine.MoveNext();
        }
    }

    public class Renderer : Component
    {
        /// <summary>This renderer's own instance, as Unity's material is once read.</summary>
        public Material material { get; } = new Material();
    }

    public class Material
    {
        public Color color;
    }
}
