/*
 * Constant event name strings and ball counts, referred to by field.
 */
using UnityEngine;

public static class BuildAndDestroy_EventConstants {
	public const string levelComplete = "Level_Complete";
	public const string outOfBalls = "Out_Of_Balls";
	public const string boardCleared = "Board_Cleared";
	public const string levelCleared = "Level_Cleared";
	/// <summary>
	/// These three arrays each hold two entries, so an index valid in one fits all three.
	/// </summary>
	public static readonly string[] MoreBallsEvent = { "RV_Three_Balls", "RV_Five_Balls" };
	public static readonly int[] MoreBallsAmount = { 3, 5 };
	public static readonly string[] EventMoreBallsReceived = { "Three_Balls_Added", "Five_Balls_Added" };
}
