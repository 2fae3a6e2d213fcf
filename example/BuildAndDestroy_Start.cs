using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds and loads the scene, then runs one typed command a line until the input ends.
/// </summary>
public static class BuildAndDestroy_Start {
	static void Main() {
		BuildAndDestroy_GameManager gameManager = BuildAndDestroy_Scene.Build();
		Host.LoadScene();
		// The loading screen covers the buttons, so input is read once it has gone
		while ( gameManager.commonLoadingUI.gameObject.activeSelf ) {
			Host.RunFrame();
		}
		string line;
		while ( ( line = Console.ReadLine() ) != null ) {
			if ( line.Trim().Length > 0 ) {
				Run( line );
				ShowScreen();
			}
		}
	}

	/// <summary>
	/// wait SECONDS | tap X Y | drag X1 Y1 X2 Y2 | press NAME [N]
	/// </summary>
	public static void Run( string command ) {
		string[] words = command.Trim().Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		float[] numbers = Array.ConvertAll( words, word => float.TryParse( word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number ) ? number : 0 );
		Console.WriteLine( "> " + command );
		if ( words[ 0 ] == "wait" && words.Length == 2 ) {
			Host.Run( numbers[ 1 ] );
		}
		else if ( words[ 0 ] == "tap" && words.Length == 3 ) {
			Host.SetMouse( numbers[ 1 ], numbers[ 2 ], true );
			Host.RunFrame();
			Host.SetMouse( numbers[ 1 ], numbers[ 2 ], false );
			Host.RunFrame();
		}
		else if ( words[ 0 ] == "drag" && words.Length == 5 ) {
			// Down at the first point, moved to the second over ten frames, up there
			for ( int frame = 0; frame <= 10; frame++ ) {
				Host.SetMouse( numbers[ 1 ] + ( numbers[ 3 ] - numbers[ 1 ] ) * frame / 10, numbers[ 2 ] + ( numbers[ 4 ] - numbers[ 2 ] ) * frame / 10, true );
				Host.RunFrame();
			}
			Host.SetMouse( numbers[ 3 ], numbers[ 4 ], false );
			Host.RunFrame();
		}
		else if ( words[ 0 ] == "press" && ( words.Length == 2 || words.Length == 3 ) ) {
			if ( !Host.Press( words[ 1 ], (int)numbers[ words.Length - 1 ] ) ) {
				Console.WriteLine( "no active button " + words[ 1 ] );
			}
			// The click is taken within a frame, as Unity's event system does
			Host.RunFrame();
		}
		else {
			Console.WriteLine( "commands: wait SECONDS | tap X Y | drag X1 Y1 X2 Y2 | press NAME [N]" );
		}
	}

	// What a player would see: the texts and the buttons on screen
	static void ShowScreen() {
		List<string> texts = new List<string>();
		foreach ( Text text in Host.SceneComponents<Text>() ) {
			texts.Add( text.text.Replace( "\n", " " ) );
		}
		List<string> buttons = new List<string>();
		foreach ( Button button in Host.SceneComponents<Button>() ) {
			buttons.Add( button.name );
		}
		Console.WriteLine( "[screen] " + string.Join( " | ", texts ) + " [buttons] " + string.Join( " ", buttons ) );
	}
}
