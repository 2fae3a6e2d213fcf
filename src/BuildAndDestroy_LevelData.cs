/*
 * Holds the encoded level strings that LoadLevel decodes by index.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "Data", menuName = "BuildAndDestroy/LevelData", order = 1 )]
public class BuildAndDestroy_LevelData : ScriptableObject {
    public string[] levelStrings;
}
