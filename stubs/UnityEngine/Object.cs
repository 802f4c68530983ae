// Stand-in for the Unity engine (not the engine itself): objects, game objects, components and
// transforms, with the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string object_name = "";
		internal bool destroyed;
		public virtual string name { get { return object_name; } set { object_name = value; } }

		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		// Clones a GameObject with its components.
		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject) original;
			GameObject clone = new GameObject(source.name + "(Clone)");
			clone.transform.position = source.transform.position;
			clone.transform.rotation = source.transform.rotation;
			clone.transform.localScale = source.transform.localScale;
			// Copies only the source's own components, shallowly; Unity also clones its children.
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = (Component) c.MemberwiseClone();
				copy.gameObject = clone;
				clone.components.Add(copy);
			}
			return clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = (GameObject) Instantiate(original);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		public static void DestroyImmediate(Object o)
		{
			// Marks only this object; its components and children stay live, unlike in Unity.
			o.destroyed = true;
			GameObject.live.Remove(o as GameObject);
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> live = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name = "")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			live.Add(this);
		}

		public static GameObject Find(string name) { return live.Find(o => o.name == name); }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components) if (c is T) found.Add((T) c);
			foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
	}

	// World position, rotation and scale; a parent keeps the child's world position, as in the editor.
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parent_transform;
		/// <summary>
		/// Moving a parent leaves its children in place here; in Unity they move with it.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parent_transform; }
			set
			{
				if (parent_transform != null) parent_transform.children.Remove(this);
				parent_transform = value;
				if (value != null) value.children.Add(this);
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation*new Vector3(point.x*localScale.x, point.y*localScale.y, point.z*localScale.z);
		}
	}

	public class MonoBehaviour : Component {}

	public class Material : Object {}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
