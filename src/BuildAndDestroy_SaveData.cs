/*
 * Save-file contents: the current level and a queue of level indices.
 */
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class BuildAndDestroy_SaveData {
	public int currentLevel = 1;
	public Queue<int> prevLevelIndices = new Queue<int>( 1024 );
}
