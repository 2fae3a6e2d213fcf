// Stand-in for the Unity engine: time, log, input, screen, camera, renderer, particles, assets and
// application settings.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime = 1f / 60f;
		public static float time;
		public static int frameCount;

		public static float realtimeSinceStartup {
			// Returns the simulated game time, unlike Unity, where this is real time since startup
			// and is not affected by time scale.
			get { return time; }
		}
	}

	public static class Debug {
		public static void Log( object message ) {
			Console.WriteLine( message );
		}

		public static void LogFormat( string format, params object[] args ) {
			Console.WriteLine( string.Format( CultureInfo.InvariantCulture, format, args ) );
		}
	}

	public static class Input {
		internal static Vector3 nextPosition;
		internal static bool nextHeld;
		static bool held;
		static bool wasHeld;
		public static Vector3 mousePosition;

		internal static void BeginFrame() {
			wasHeld = held;
			held = nextHeld;
			mousePosition = nextPosition;
		}

		public static bool GetMouseButtonDown( int button ) {
			// Only button 0 is read here, unlike Unity, where buttons 1 and 2 also report presses.
			return button == 0 && held && !wasHeld;
		}

		public static bool GetMouseButtonUp( int button ) {
			return button == 0 && !held && wasHeld;
		}

		public static bool GetMouseButton( int button ) {
			return button == 0 && held;
		}
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;

		/// <summary>
		/// A perspective ray from the camera through the pixel; the camera looks along its local +z.
		/// </summary>
		public Ray ScreenPointToRay( Vector3 pixel ) {
			float halfHeight = Mathf.Sin( fieldOfView * 0.5f * Mathf.Deg2Rad ) / Mathf.Cos( fieldOfView * 0.5f * Mathf.Deg2Rad );
			float halfWidth = halfHeight * Screen.width / Screen.height;
			Vector3 local = new Vector3( ( 2 * pixel.x / Screen.width - 1 ) * halfWidth, ( 2 * pixel.y / Screen.height - 1 ) * halfHeight, 1 );
			// The ray starts at the camera position, unlike Unity, which starts it on the near
			// clip plane.
			return new Ray( transform.position, transform.rotation * local );
		}
	}

	public class Material {
		public Color color = Color.white;
	}

	public struct Bounds {
		public Vector3 extents;
	}

	public class Renderer : Component {
		public Material material = new Material();

		public Bounds bounds {
			get { return new Bounds { extents = transform.lossyScale * 0.5f }; }
		}
	}

	public class ParticleSystem : Component {
		public float startDelay;
		public bool isPlaying { get; private set; }

		public void Play( bool withChildren = true ) {
			foreach ( ParticleSystem system in Systems( withChildren ) ) {
				system.isPlaying = true;
			}
		}

		public void Stop( bool withChildren = true ) {
			foreach ( ParticleSystem system in Systems( withChildren ) ) {
				system.isPlaying = false;
			}
		}

		System.Collections.Generic.IEnumerable<ParticleSystem> Systems( bool withChildren ) {
			yield return this;
			if ( withChildren ) {
				foreach ( Transform child in transform.children ) {
					ParticleSystem system = child.GetComponent<ParticleSystem>();
					if ( system != null ) {
						foreach ( ParticleSystem inner in system.Systems( true ) ) {
							yield return inner;
						}
					}
				}
			}
		}
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject, new() {
			return new T { name = typeof( T ).Name };
		}
	}

	public class CreateAssetMenuAttribute : Attribute {
		public string fileName;
		public string menuName;
		public int order;
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute( string header ) {
		}
	}

	public static class Application {
		static string dataPath;
		// Player settings, set by the start
		public static string identifier = string.Empty;
		public static string version = string.Empty;

		/// <summary>
		/// A folder for this user and game, made if missing; the host may point it elsewhere.
		/// </summary>
		public static string persistentDataPath {
			get {
				string path = dataPath ?? Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), identifier );
				Directory.CreateDirectory( path );
				return path;
			}
			// Settable here, unlike Unity, where this property is read-only.
			set { dataPath = value; }
		}
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			get {
				string machine = File.Exists( "/etc/machine-id" ) ? File.ReadAllText( "/etc/machine-id" ).Trim() : Environment.MachineName;
				return Convert.ToHexString( SHA1.HashData( Encoding.UTF8.GetBytes( machine ) ) ).ToLowerInvariant();
			}
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
	}
}
