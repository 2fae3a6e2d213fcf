// Stand-in for the Unity engine: UI components and events (no layout, no drawing).
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	/// <summary>
	/// Holds only listeners added in code, with no persistent listeners set in the Inspector as in
	/// Unity.
	/// </summary>
	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener( UnityAction listener ) {
			listeners.Add( listener );
		}

		public void RemoveAllListeners() {
			listeners.Clear();
		}

		public void Invoke() {
			foreach ( UnityAction listener in listeners.ToArray() ) {
				listener();
			}
		}

		internal UnityEvent Copy() {
			UnityEvent copy = (UnityEvent)MemberwiseClone();
			copy.listeners = new List<UnityAction>( listeners );
			return copy;
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = string.Empty;
	}

	public class Image : Graphic {
	}

	public class Button : Behaviour {
		public class ButtonClickedEvent : Events.UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
