using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// A game as the start makes it, with its save folder a fresh temporary one, its output captured
/// and its web servers a listener of the test's own.
/// </summary>
public class Game : IDisposable {
	public StringWriter log = new StringWriter();
	public string folder = Directory.CreateTempSubdirectory( "bnd" ).FullName;
	public BuildAndDestroy_GameManager gm;
	// Each post that reached the web servers: path, then the form as sent
	public List<string> posts = new List<string>();
	public string ids = "UserID=" + SystemInfo.deviceUniqueIdentifier + "&AppID=com.buildanddestroy.game&AppVersion=1.0";
	TextWriter console = Console.Out;
	int exceptions = Host.exceptionCount;
	IWebProxy proxy = HttpClient.DefaultProxy;
	TcpListener server = new TcpListener( IPAddress.Loopback, 0 );

	public BuildAndDestroy_BoardManager board {
		get { return gm.boardController; }
	}

	public Game() {
		Application.persistentDataPath = folder;
		Console.SetOut( log );
		Host.SetMouse( 0, 0, false );
		server.Start();
		HttpClient.DefaultProxy = new WebProxy( "http://" + server.LocalEndpoint );
		Task.Run( Serve );
	}

	// Answers each post with "stored" and the post. A plain socket, as an HttpListener bound to
	// 127.0.0.1 turns away requests for other hosts that come through a proxy
	void Serve() {
		try {
			while ( true ) {
				using ( TcpClient client = server.AcceptTcpClient() )
				using ( StreamReader reader = new StreamReader( client.GetStream() ) ) {
					string post = new Uri( reader.ReadLine().Split( ' ' )[ 1 ] ).AbsolutePath, line;
					int length = 0;
					while ( ( line = reader.ReadLine() ) != "" ) {
						length = line.StartsWith( "Content-Length: " ) ? int.Parse( line.Substring( 16 ) ) : length;
					}
					char[] body = new char[ length ];
					reader.ReadBlock( body, 0, length );
					post += " " + WebUtility.UrlDecode( new string( body ) );
					lock ( posts ) {
						posts.Add( post );
					}
					client.GetStream().Write( Encoding.ASCII.GetBytes( "HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + ( post.Length + 7 ) + "\r\n\r\nstored " + post ) );
				}
			}
		}
		catch ( Exception ) {
			// Stopped
		}
	}

	// Builds the scene with the tests' levels: a cube at (3,0,3); two cubes from there along x; a
	// tower of three there with an arm at its top, at (4,2,3); a tower of two
	public void Scene() {
		gm = BuildAndDestroy_Scene.Build();
		gm.gameData.levelData.levelStrings = new[] { "AROXAAABARYM", "AROXABABACABARYL", "AROXABABARAHABABARAHABACARXV", "AROXABABARAHABABARYE" };
	}

	// Builds and loads the scene, then waits for loading to end
	public void Start( Action before = null ) {
		Scene();
		before?.Invoke();
		Host.LoadScene();
		Host.Run( 1.2f );
	}

	public void Run( params string[] commands ) {
		foreach ( string command in commands ) {
			BuildAndDestroy_Start.Run( command );
		}
	}

	// Taps the pixel where the camera sees that point
	public void Tap( Camera camera, Vector3 point ) {
		Vector3 local = Quaternion.Inverse( camera.transform.rotation ) * ( point - camera.transform.position );
		float half = (float)Math.Tan( Math.PI / 6 ) * local.z;
		Run( string.Format( CultureInfo.InvariantCulture, "tap {0} {1}", ( local.x / half * 0.5625f + 1 ) * 640, ( local.y / half + 1 ) * 360 ) );
	}

	public void Shoot( Vector3 point ) {
		Tap( board.inGameCamera, point );
	}

	// Runs frames until the condition holds, for at most that many seconds
	public bool Until( Func<bool> condition, float seconds = 5 ) {
		for ( float time = 0; !condition(); time += Time.deltaTime ) {
			if ( time > seconds ) {
				return false;
			}
			Host.RunFrame();
		}
		return true;
	}

	public bool In( BuildAndDestroy_BoardManager.BoardState state ) {
		return board.boardState == state;
	}

	public BuildAndDestroy_Block Cube( int x, int y, int z ) {
		return gm.cubeMap.pppCubesArray[ x, y, z ];
	}

	public int ActiveCubes() {
		int count = 0;
		foreach ( BuildAndDestroy_Block cube in gm.cubeMap.pppCubesArray ) {
			count += cube.isActiveAndEnabled ? 1 : 0;
		}
		return count;
	}

	public string Log {
		get { return log.ToString(); }
	}

	public void Dispose() {
		Console.SetOut( console );
		HttpClient.DefaultProxy = proxy;
		server.Stop();
		Directory.Delete( folder, true );
		// No script threw
		Assert.Equal( exceptions, Host.exceptionCount );
	}
}
