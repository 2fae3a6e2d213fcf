/*
 * Adds nothing to MonoBehaviourSingleton; LocalizationManager derives from it.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour {
}
