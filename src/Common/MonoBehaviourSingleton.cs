using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	public static T Instance {
		get {
			// None registered, or the registered one went with its scene: make a new one
			if ( instance == null ) {
				instance = new GameObject( typeof( T ).Name ).AddComponent<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake() {
		instance = this as T;
	}
}
