// Stand-in for the Unity engine, which can't run here: the object model (objects, game objects,
// components, behaviours and transforms) with only the members that src/ and player/ use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Object
	{
		[NonSerialized]
		string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null);
		}

		/// <summary>
		/// Only objects active in the hierarchy are found, as in Unity.
		/// </summary>
		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.Scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// There is only one scene, so everything survives.
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return Engine.Instantiate(original);
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized]
		internal List<Component> components = new List<Component>();
		[NonSerialized]
		internal bool active = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine.Scene.Add(this);
		}

		public Transform transform { get; private set; }

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Objects that become active in the hierarchy for the first time are woken, children included.
		/// </summary>
		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			active = value;
			if (!wasActive && activeInHierarchy)
			{
				Engine.Wake(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = Attach((Component)Activator.CreateInstance(type));
			// A TextMesh is drawn by a Renderer, which Unity adds along with it.
			if (component is TextMesh && GetComponent<Renderer>() == null)
			{
				Attach(new Renderer());
			}
			if (activeInHierarchy)
			{
				Engine.Wake(this);
			}
			return component;
		}

		/// <summary>
		/// A RectTransform takes the place of the plain Transform, keeping its place in the tree.
		/// </summary>
		internal Component Attach(Component component)
		{
			component.owner = this;
			if (component is Transform newTransform)
			{
				if (transform != null)
				{
					newTransform.TakePlaceOf(transform);
					components.Remove(transform);
				}
				transform = newTransform;
			}
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object
	{
		[NonSerialized]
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

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal bool awoken;
		[NonSerialized]
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield now, then once a frame.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		[NonSerialized]
		Transform parentTransform;
		[NonSerialized]
		internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public Vector3 lossyScale
		{
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
			set { localPosition = parent == null ? value : Vector3.Divide(value - parent.position, parent.lossyScale); }
		}

		/// <summary>
		/// Keeps the world position and scale, as Unity does by default.
		/// </summary>
		public void SetParent(Transform newParent)
		{
			Vector3 worldPosition = position;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			localScale = newParent == null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
			position = worldPosition;
			if (!wasActive && gameObject.activeInHierarchy)
			{
				Engine.Wake(gameObject);
			}
		}

		/// <summary>
		/// An index past the end puts the child last.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (parent == null)
			{
				return;
			}
			List<Transform> siblings = parent.children;
			siblings.Remove(this);
			siblings.Insert(Math.Min(Math.Max(index, 0), siblings.Count), this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		internal void TakePlaceOf(Transform old)
		{
			localPosition = old.localPosition;
			localScale = old.localScale;
			parentTransform = old.parentTransform;
			children = old.children;
			if (parentTransform != null)
			{
				parentTransform.children[parentTransform.children.IndexOf(old)] = this;
			}
			foreach (Transform child in children)
			{
				child.parentTransform = this;
			}
		}
	}

	public class RectTransform : Transform
	{
		public Rect rect;
	}
}
