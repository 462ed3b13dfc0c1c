// Stand-in for the Unity engine, which can't run here: the player loop. It wakes, starts and
// updates behaviours, advances coroutines, and copies objects for Instantiate. player/ runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every game object made, in the order made.
		/// </summary>
		public static List<GameObject> Scene = new List<GameObject>();

		static List<IEnumerator> coroutines = new List<IEnumerator>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>
		/// True while a coroutine waits for a web request.
		/// </summary>
		public static bool Busy
		{
			get { return coroutines.Any(routine => routine.Current is WWW); }
		}

		public static void Reset()
		{
			Scene.Clear();
			coroutines.Clear();
			Input.touches.Clear();
		}

		/// <summary>
		/// Runs one frame: Start for behaviours not yet started, then Update, then the coroutines.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> behaviours = Scene.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(Running))
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started && Running(b)))
			{
				Call(behaviour, "Update");
			}
			foreach (IEnumerator routine in coroutines.ToList())
			{
				if (routine.Current is WWW request && !request.isDone)
				{
					continue;
				}
				if (!Step(routine))
				{
					coroutines.Remove(routine);
				}
			}
		}

		static bool Running(MonoBehaviour behaviour)
		{
			return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		internal static void StartCoroutine(IEnumerator routine)
		{
			if (Step(routine))
			{
				coroutines.Add(routine);
			}
		}

		static bool Step(IEnumerator routine)
		{
			try
			{
				return routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return false;
			}
		}

		/// <summary>
		/// Calls Awake on each behaviour of the object and its active children that has not had it.
		/// </summary>
		internal static void Wake(GameObject gameObject)
		{
			foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
			{
				if (!behaviour.awoken && gameObject.activeInHierarchy)
				{
					behaviour.awoken = true;
					Call(behaviour, "Awake");
				}
			}
			foreach (Transform child in gameObject.transform)
			{
				if (child.gameObject.activeSelf)
				{
					Wake(child.gameObject);
				}
			}
		}

		/// <summary>
		/// Calls a message method, private ones and those declared on a base class included. An
		/// exception is logged and the loop goes on, as in Unity.
		/// </summary>
		internal static void Call(object target, string method)
		{
			string key = target.GetType() + "." + method;
			if (!methods.TryGetValue(key, out MethodInfo info))
			{
				for (Type type = target.GetType(); type != null && info == null; type = type.BaseType)
				{
					info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = info;
			}
			try
			{
				info?.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		/// <summary>
		/// Copies the object with its children and components. Serialized fields (public or marked
		/// SerializeField) are copied; a reference into the original points at the copy's own part,
		/// one outside it stays. The copy goes to the top of the scene and wakes if it is active.
		/// </summary>
		internal static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original is Component component ? component.gameObject : (GameObject)(Object)original;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, copies);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component).ToList())
			{
				CopyFields(pair.Key, pair.Value, copies);
			}
			if (copy.activeSelf)
			{
				Wake(copy);
			}
			return (T)copies[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			copies[source] = copy;
			foreach (Component component in source.components)
			{
				copies[component] = component is Transform && !(component is RectTransform) ? copy.transform : copy.Attach((Component)Activator.CreateInstance(component.GetType()));
			}
			copy.transform.parent = parent;
			foreach (Transform child in source.transform)
			{
				CopyTree(child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		static void CopyFields(object source, object copy, Dictionary<Object, Object> copies)
		{
			for (Type type = source.GetType(); type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)))
					{
						object value = field.GetValue(source);
						if (Copyable(field.FieldType))
						{
							field.SetValue(copy, CopyValue(value, copies));
						}
					}
				}
			}
		}

		/// <summary>
		/// What Unity serializes: plain values, object references, UnityEvents and lists of these.
		/// </summary>
		static bool Copyable(Type type)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Copyable(type.GetGenericArguments()[0]);
			}
			return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type == typeof(UnityEvent);
		}

		static object CopyValue(object value, Dictionary<Object, Object> copies)
		{
			if (value is Object reference)
			{
				return copies.TryGetValue(reference, out Object copy) ? copy : reference;
			}
			if (value is UnityEvent unityEvent)
			{
				UnityEvent copy = new UnityEvent();
				foreach (UnityEvent.PersistentCall call in unityEvent.calls)
				{
					copy.AddPersistentListener((Object)CopyValue(call.target, copies), call.method);
				}
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, copies));
				}
				return copy;
			}
			return value;
		}
	}
}
