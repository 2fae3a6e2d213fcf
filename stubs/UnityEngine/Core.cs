// Stand-in for the Unity engine: objects, components, transforms, the frame loop and the host side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		// A component is named after its GameObject, as in Unity
		public string name {
			get { return this is Component component ? component.gameObject.name : objectName; }
			set { objectName = value; }
		}

		static bool IsNull( Object o ) {
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==( Object a, Object b ) {
			return IsNull( a ) ? IsNull( b ) : !IsNull( b ) && ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) {
			return !( a == b );
		}

		public override bool Equals( object other ) {
			return other is Object o ? this == o : other == null && IsNull( this );
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name;
		}

		/// <summary>
		/// Copies the original's GameObject with its children and components; references into the
		/// original's tree point at the copy's counterparts, owned materials and events are copied.
		/// </summary>
		public static T Instantiate<T>( T original ) where T : Object {
			GameObject source = original as GameObject ?? ( (Component)(Object)original ).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree( source, null, map );
			foreach ( KeyValuePair<Object, Object> pair in map ) {
				if ( pair.Key is Component && !( pair.Key is Transform ) ) {
					CopyFields( pair.Key, pair.Value, map );
				}
			}
			copy.name = source.name + "(Clone)";
			Host.Wake( copy );
			return (T)map[ original ];
		}

		static GameObject CloneTree( GameObject source, Transform parent, Dictionary<Object, Object> map ) {
			GameObject copy = new GameObject( source.name, source.activeSelf );
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[ source ] = copy;
			map[ source.transform ] = copy.transform;
			copy.transform.CopyLocal( source.transform, parent );
			foreach ( Component component in source.components ) {
				if ( !( component is Transform ) ) {
					map[ component ] = copy.Attach( component.GetType() );
				}
			}
			foreach ( Transform child in source.transform.children ) {
				CloneTree( child.gameObject, copy.transform, map );
			}
			return copy;
		}

		static void CopyFields( Object from, Object to, Dictionary<Object, Object> map ) {
			// The engine's own state of a behaviour (woken, started) is not copied
			for ( Type type = from.GetType(); type != typeof( Component ); type = type.BaseType == typeof( MonoBehaviour ) ? typeof( Behaviour ) : type.BaseType ) {
				foreach ( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
					// Every instance field is copied here, public or private, serialized or not,
					// unlike Unity, which copies only serialized fields. Reference values other
					// than Objects, Object arrays, materials and events are shared with the
					// original, where Unity copies serializable classes and lists.
					field.SetValue( to, CopyValue( field.GetValue( from ), map ) );
				}
			}
		}

		static object CopyValue( object value, Dictionary<Object, Object> map ) {
			if ( value is Object o && map.TryGetValue( o, out Object mapped ) ) {
				return mapped;
			}
			if ( value is Object[] array ) {
				Array copy = (Array)array.Clone();
				for ( int i = 0; i < copy.Length; i++ ) {
					copy.SetValue( CopyValue( array[ i ], map ), i );
				}
				return copy;
			}
			if ( value is Material material ) {
				return new Material { color = material.color };
			}
			if ( value is Events.UnityEvent unityEvent ) {
				return unityEvent.Copy();
			}
			return value;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isAsset;
		bool active;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject( string name ) : this( name, true ) {
		}

		internal GameObject( string name, bool active ) {
			this.name = name;
			this.active = active;
			transform = (Transform)Attach( typeof( Transform ) );
			Host.objects.Add( this );
		}

		public Transform transform { get; private set; }

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
		}

		internal bool inScene {
			get {
				Transform root = transform;
				while ( root.parent != null ) {
					root = root.parent;
				}
				return !destroyed && !root.gameObject.isAsset;
			}
		}

		/// <summary>
		/// Activation here only runs Awake; Unity also calls OnEnable and OnDisable, which this
		/// SetActive does not.
		/// </summary>
		public void SetActive( bool value ) {
			if ( active != value ) {
				active = value;
				Host.Wake( this );
			}
		}

		internal Component Attach( Type type ) {
			Component component = (Component)Activator.CreateInstance( type, true );
			component.gameObject = this;
			components.Add( component );
			Host.components.Add( component );
			if ( component is MonoBehaviour behaviour ) {
				Host.behaviours.Add( behaviour );
			}
			return component;
		}

		public T AddComponent<T>() where T : Component {
			T component = (T)Attach( typeof( T ) );
			Host.Wake( this );
			return component;
		}

		public T GetComponent<T>() {
			foreach ( Component component in components ) {
				if ( component is T found ) {
					return found;
				}
			}
			return default( T );
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		/// <summary>
		/// Read-only in this stub; Unity's Component.tag can also be set.
		/// </summary>
		public string tag {
			get { return gameObject.tag; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			if ( gameObject.activeInHierarchy ) {
				T found = GetComponent<T>();
				if ( found != null ) {
					return found;
				}
			}
			foreach ( Transform child in transform.children ) {
				T found = child.GetComponentInChildren<T>();
				if ( found != null ) {
					return found;
				}
			}
			return default( T );
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field in this stub: setting it calls no OnEnable or OnDisable, unlike Unity's
		/// property, and only stops or resumes the frame calls.
		/// </summary>
		public bool enabled = true;

		public bool isActiveAndEnabled {
			get { return enabled && gameObject.activeInHierarchy; }
		}
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		/// <summary>
		/// This starts even on an inactive object, unlike Unity, which refuses and logs an error;
		/// as in Unity, the first step runs at once.
		/// </summary>
		public Coroutine StartCoroutine( IEnumerator routine ) {
			Coroutine coroutine = new Coroutine { routine = routine, owner = this };
			if ( Host.Step( coroutine ) ) {
				Host.coroutines.Add( coroutine );
			}
			return coroutine;
		}
	}

	public class Transform : Component {
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		// Euler angles as last set, so reading them back gives what was written
		Vector3? euler;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		internal void CopyLocal( Transform source, Transform newParent ) {
			localPos = source.localPos;
			localRot = source.localRot;
			localScl = source.localScl;
			euler = source.euler;
			parentTransform = newParent;
			if ( newParent != null ) {
				newParent.children.Add( this );
			}
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent( value ); }
		}

		/// <summary>
		/// Keeps the world position, rotation and scale, as Unity's SetParent does.
		/// </summary>
		public void SetParent( Transform newParent ) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if ( parentTransform != null ) {
				parentTransform.children.Remove( this );
			}
			parentTransform = newParent;
			if ( newParent != null ) {
				newParent.children.Add( this );
				Vector3 parentScale = newParent.lossyScale;
				localScl = new Vector3( worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z );
			}
			else {
				localScl = worldScale;
			}
			rotation = worldRotation;
			position = worldPosition;
			Host.Wake( gameObject );
		}

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = value; euler = null; }
		}

		public Vector3 localEulerAngles {
			get { return euler ?? localRot.eulerAngles; }
			set { localRot = Quaternion.Euler( value ); euler = value; }
		}

		public Vector3 localScale {
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint( localPos ); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint( value ); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse( parentTransform.rotation ) * value; }
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScl : Vector3.Scale( parentTransform.lossyScale, localScl ); }
		}

		public Vector3 TransformPoint( Vector3 point ) {
			Vector3 inParent = localPos + localRot * Vector3.Scale( localScl, point );
			return parentTransform == null ? inParent : parentTransform.TransformPoint( inParent );
		}

		public Vector3 InverseTransformPoint( Vector3 point ) {
			Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint( point );
			Vector3 local = Quaternion.Inverse( localRot ) * ( inParent - localPos );
			return new Vector3( local.x / localScl.x, local.y / localScl.y, local.z / localScl.z );
		}

		public void RotateAround( Vector3 point, Vector3 axis, float angle ) {
			Quaternion turn = Quaternion.AngleAxis( angle, axis );
			position = point + turn * ( position - point );
			rotation = turn * rotation;
		}
	}

	/// <summary>
	/// The host side (not Unity API): builds and loads a scene, makes prefab assets, runs frames,
	/// sets the mouse and presses buttons.
	/// </summary>
	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static bool building;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		public static int exceptionCount;

		/// <summary>
		/// Destroys every object of the old scene; objects made from now on wake at LoadScene.
		/// </summary>
		public static void NewScene() {
			foreach ( GameObject gameObject in objects ) {
				gameObject.destroyed = true;
				foreach ( Component component in gameObject.components ) {
					component.destroyed = true;
				}
			}
			objects.Clear();
			components.Clear();
			behaviours.Clear();
			coroutines.Clear();
			building = true;
		}

		/// <summary>
		/// A GameObject that is an asset: outside the scene until it is instantiated.
		/// </summary>
		public static GameObject MakePrefab( string name ) {
			return new GameObject( name ) { isAsset = true };
		}

		/// <summary>
		/// Wakes the objects made while building, in the order they were made.
		/// </summary>
		public static void LoadScene() {
			building = false;
			foreach ( GameObject gameObject in objects.ToArray() ) {
				Wake( gameObject );
			}
		}

		internal static void Wake( GameObject gameObject ) {
			if ( building || !gameObject.activeInHierarchy || !gameObject.inScene ) {
				return;
			}
			foreach ( Component component in gameObject.components.ToArray() ) {
				if ( component is MonoBehaviour behaviour && !behaviour.awoken ) {
					behaviour.awoken = true;
					Call( behaviour, "Awake", null );
				}
			}
			foreach ( Transform child in gameObject.transform.children.ToArray() ) {
				Wake( child.gameObject );
			}
		}

		public static List<T> SceneComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach ( Component component in components ) {
				if ( component is T match && component.gameObject.activeInHierarchy && component.gameObject.inScene ) {
					found.Add( match );
				}
			}
			return found;
		}

		internal static void SendMessage( GameObject gameObject, string method, object argument ) {
			foreach ( Component component in gameObject.components.ToArray() ) {
				if ( component is MonoBehaviour behaviour ) {
					Call( behaviour, method, argument );
				}
			}
		}

		static void Call( MonoBehaviour behaviour, string name, object argument ) {
			Type type = behaviour.GetType();
			if ( !methods.TryGetValue( ( type, name ), out MethodInfo method ) ) {
				for ( Type search = type; method == null && search != typeof( MonoBehaviour ); search = search.BaseType ) {
					method = search.GetMethod( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				}
				methods[ ( type, name ) ] = method;
			}
			if ( method != null ) {
				try {
					method.Invoke( behaviour, method.GetParameters().Length == 0 ? null : new object[] { argument } );
				}
				catch ( TargetInvocationException e ) {
					// As in Unity, an exception in a script is logged and the frame goes on
					exceptionCount++;
					Console.Error.WriteLine( e.InnerException );
				}
			}
		}

		internal static bool Step( Coroutine coroutine ) {
			try {
				return coroutine.routine.MoveNext();
			}
			catch ( Exception e ) {
				exceptionCount++;
				Console.Error.WriteLine( e );
				return false;
			}
		}

		static bool Live( MonoBehaviour behaviour ) {
			return behaviour.awoken && behaviour.isActiveAndEnabled && !behaviour.destroyed;
		}

		/// <summary>
		/// One frame in Unity's order: physics, Update (Start first), coroutines, LateUpdate.
		/// </summary>
		public static void RunFrame() {
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();
			// Physics steps once per frame by the whole deltaTime, and FixedUpdate is not called,
			// unlike Unity's fixed-step loop.
			Physics.Simulate( Time.deltaTime );
			// Those made during the frame get their first Update next frame
			MonoBehaviour[] frameBehaviours = behaviours.ToArray();
			foreach ( MonoBehaviour behaviour in frameBehaviours ) {
				if ( Live( behaviour ) && !behaviour.started ) {
					behaviour.started = true;
					Call( behaviour, "Start", null );
				}
				if ( Live( behaviour ) ) {
					Call( behaviour, "Update", null );
				}
			}
			// Each coroutine advances once a frame whatever it yielded, unlike Unity, where a
			// yielded wait such as WaitForSeconds delays the next step. Only destroying the owner
			// stops a coroutine here, while Unity also stops it when the object is deactivated.
			foreach ( Coroutine coroutine in coroutines.ToArray() ) {
				if ( coroutine.owner.destroyed || !Step( coroutine ) ) {
					coroutines.Remove( coroutine );
				}
			}
			foreach ( MonoBehaviour behaviour in frameBehaviours ) {
				if ( Live( behaviour ) && behaviour.started ) {
					Call( behaviour, "LateUpdate", null );
				}
			}
		}

		public static void Run( float seconds ) {
			for ( int frame = 0; frame < (int)Math.Round( seconds / Time.deltaTime ); frame++ ) {
				RunFrame();
			}
		}

		/// <summary>
		/// The mouse as the next frame sees it: position in pixels and whether button 0 is held.
		/// </summary>
		public static void SetMouse( float x, float y, bool down ) {
			Input.nextPosition = new Vector3( x, y, 0 );
			Input.nextHeld = down;
		}

		/// <summary>
		/// Presses the index-th active button of that name, in the order they were made.
		/// </summary>
		public static bool Press( string name, int index = 0 ) {
			foreach ( UI.Button button in SceneComponents<UI.Button>() ) {
				if ( button.gameObject.name == name && button.enabled && index-- == 0 ) {
					button.onClick.Invoke();
					return true;
				}
			}
			return false;
		}
	}
}
