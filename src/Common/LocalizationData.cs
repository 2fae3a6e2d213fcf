/*
 * An asset type with no fields; the scene builder makes one for the game data.
 */
using UnityEngine;

public class LocalizationData : ScriptableObject {
}
