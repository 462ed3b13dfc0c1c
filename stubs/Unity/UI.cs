// Stand-in for the Unity engine, which can't run here: the UI classes that src/ uses, and the
// persistent listeners that a Button keeps, as the Inspector keeps them.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		internal class PersistentCall
		{
			public Object target;
			public string method;
		}

		internal List<PersistentCall> calls = new List<PersistentCall>();

		public void AddPersistentListener(Object target, string method)
		{
			calls.Add(new PersistentCall { target = target, method = method });
		}

		public void Invoke()
		{
			foreach (PersistentCall call in calls)
			{
				Engine.Call(call.target, call.method);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
	}

	public class Button : MonoBehaviour
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();

		/// <summary>
		/// A tap: a button that is not enabled takes none.
		/// </summary>
		public void Press()
		{
			if (enabled && gameObject.activeInHierarchy)
			{
				onClick.Invoke();
			}
		}
	}

	public class InputField : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class ScrollRect : MonoBehaviour
	{
		public Vector2 normalizedPosition;
	}
}
