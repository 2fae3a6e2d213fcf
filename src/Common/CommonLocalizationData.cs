/*
 * An asset type with no fields; the scene builder makes one instance of it for the game data.
 */
using UnityEngine;

public class CommonLocalizationData : ScriptableObject {
}
