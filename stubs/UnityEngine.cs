// Stand-in for the Unity engine: the members that the scripts, the example and the tests call, run by a plain
// frame loop (Host). Nothing is rendered, no physics is simulated; a sound is a line on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;
		public static implicit operator bool (Object o) => o != null && !o.destroyed;

		// A component leaves its object; a GameObject leaves the scene with its children.
		public static void Destroy (Object o)
		{
			// Destruction is immediate here; Unity destroys the object after the current frame's
			// update loop.
			o.destroyed = true;
			if (o is Component c)
				c.gameObject.components.Remove(c);
			if (o is GameObject g)
			{
				GameObject.scene.Remove(g);
				g.components.ForEach(x => x.destroyed = true);
				g.transform.parent?.children.Remove(g.transform);
				foreach (Transform t in g.transform.children.ToArray())
					Destroy(t.gameObject);
			}
		}

		// Copies a GameObject with its components' field values and its children; the copy comes out active.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			// Unity's copy keeps the original's active state; here it is always activated.
			GameObject copy = ((GameObject)original).Copy(null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.SetActive(true);
			return copy;
		}

		public static T[] FindObjectsOfType<T> () => GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new();
		internal List<Component> components = new();
		public Transform transform;
		/// <summary>
		/// Any string is accepted here; Unity throws for a tag not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			// Only Awake runs here on activation; Unity also calls OnEnable, and OnDisable on
			// deactivation.
			activeSelf = value;
			if (activeInHierarchy)
				Wake();
		}

		void Wake ()
		{
			foreach (Component c in components.ToArray())
				c.Wake();
			foreach (Transform t in transform.children.ToArray())
				if (t.gameObject.activeSelf)
					t.gameObject.Wake();
		}

		internal GameObject Copy (Transform parent)
		{
			GameObject g = new GameObject(name) { tag = tag, layer = layer, activeSelf = parent != null && activeSelf };
			g.transform.parent = parent;
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			foreach (Component c in components)
				g.components.Add(c.Clone(g));
			foreach (Transform t in transform.children)
				t.gameObject.Copy(g.transform);
			return g;
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			if (activeInHierarchy)
				c.Wake();
			return c;
		}

		public T GetComponent<T> () => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T> ()
		{
			// Inactive children are searched here too; Unity's default search skips them.
			T c = GetComponent<T>();
			foreach (Transform t in transform.children)
				if (c == null)
					c = t.gameObject.GetComponentInChildren<T>();
			return c;
		}

		public void SendMessage (string methodName, SendMessageOptions options)
		{
			// options is ignored here. Nothing is reported when no component has the method,
			// unlike Unity with RequireReceiver.
			foreach (Component c in components.ToArray())
				c.Send(methodName);
		}

		public static GameObject Find (string name) => scene.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		public static GameObject[] FindGameObjectsWithTag (string tag) => scene.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awake, started;
		internal List<(float time, string name)> invokes = new();
		internal List<IEnumerator> routines = new();
		static Dictionary<(Type, string), MethodInfo> methods = new();
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T> () => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T>();

		public void SendMessage (string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);

		internal void Wake ()
		{
			if (!awake)
			{
				awake = true;
				Send("Awake");
			}
		}

		// Calls a message by name: found in the class or its base classes, private ones too.
		internal void Send (string methodName)
		{
			MethodInfo m;
			if (!methods.TryGetValue((GetType(), methodName), out m))
			{
				for (Type t = GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(GetType(), methodName)] = m;
			}
			m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal Component Clone (GameObject g)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = g;
			c.awake = c.started = false;
			c.invokes = new();
			c.routines = new();
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke (string methodName, float time) => invokes.Add((Time.time + time, methodName));

		// Runs to the first yield now; each `yield return null` waits one frame.
		public void StartCoroutine (IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add(routine);
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal List<Transform> children = new();
		Transform p;

		public Vector3 position
		{
			get { return p == null ? localPosition : p.TransformPoint(localPosition); }
			set { localPosition = p == null ? value : p.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return p == null ? localRotation : p.rotation * localRotation; }
			set { localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}

		public Vector3 forward => rotation * Vector3.forward;

		// Setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get { return p; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				p?.children.Remove(this);
				p = value;
				p?.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 TransformPoint (Vector3 v) => position + rotation * v;
		public Vector3 InverseTransformPoint (Vector3 v) => Quaternion.Inverse(rotation) * (v - position);
	}

	// The host's part: builds the level, steps frames, holds input and draws the editor's gizmos.
	public static class Host
	{
		internal static Action level;
		public static bool quit;

		// Destroys every object in the scene and builds the level again.
		public static void Load (Action build)
		{
			level = build;
			foreach (GameObject g in GameObject.scene.ToArray())
				Object.Destroy(g);
			level();
		}

		// Holds these keys (Mouse0 for the left button) and this mouse X axis; every other key is released.
		public static void Hold (float mouseX, params KeyCode[] keys)
		{
			Input.mouseX = mouseX;
			Input.held = new HashSet<KeyCode>(keys);
		}

		public static void Step (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Behaviour[] all = Object.FindObjectsOfType<Behaviour>().Where(b => b.enabled).ToArray();
			foreach (Behaviour b in all)
				if (!b.started)
				{
					b.started = true;
					b.Send("Start");
				}
			foreach (Behaviour b in all)
				if (Live(b))
					b.Send("Update");
			foreach (Behaviour b in all)
			{
				foreach (var i in b.invokes.Where(i => i.time <= Time.time).ToArray())
					if (Live(b) && b.invokes.Remove(i))
						b.Send(i.name);
				foreach (IEnumerator r in b.routines.ToArray())
					if (Live(b) && !r.MoveNext())
						b.routines.Remove(r);
			}
			Input.last = new HashSet<KeyCode>(Input.held);
		}

		static bool Live (Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

		// OnDrawGizmos of every behaviour, then OnDrawGizmosSelected of the selected object, into Gizmos.drawn.
		public static void DrawGizmos (GameObject selected)
		{
			Gizmos.drawn.Clear();
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>())
				b.Send("OnDrawGizmos");
			foreach (Component c in selected?.components ?? new List<Component>())
				c.Send("OnDrawGizmosSelected");
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Application
	{
		/// <summary>
		/// Always 0 here, and LoadLevel ignores index and rebuilds the same level, where Unity
		/// loads the scene at that index.
		/// </summary>
		public static int loadedLevel => 0;
		public static void Quit () => Host.quit = true;

		// Destroys every object in the scene and builds the level again; statics stay.
		public static void LoadLevel (int index) => Host.Load(Host.level);
	}

	/// <summary>
	/// Only these keys exist, with values unlike Unity's; Mouse0 + 1 names no member here, where
	/// Unity has Mouse1.
	/// </summary>
	public enum KeyCode { A, D, E, M, P, S, U, W, Escape, Mouse0 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public static class Input
	{
		internal static HashSet<KeyCode> held = new(), last = new();
		internal static float mouseX;
		public static bool GetKey (KeyCode key) => held.Contains(key);

		// True in the first frame that the key is held only.
		public static bool GetKeyDown (KeyCode key) => held.Contains(key) && !last.Contains(key);
		public static bool GetMouseButton (int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown (int button) => GetKeyDown(KeyCode.Mouse0 + button);
		/// <summary>
		/// The held value is returned as it stands, and other axis names give 0; Unity throws for
		/// an axis that is not set up.
		/// </summary>
		public static float GetAxis (string axisName) => axisName == "Mouse X" ? mouseX : 0;
	}

	public class HideInInspector : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) => (this.x, this.y) = (x, y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public override string ToString () => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			float s = MathF.Sin(angle * MathF.PI / 360);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(angle * MathF.PI / 360));
		}

		// Degrees, applied z, then x, then y.
		public static Quaternion Euler (float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);

		public static Quaternion LookRotation (Vector3 forward)
		{
			float flat = MathF.Sqrt(forward.x * forward.x + forward.z * forward.z);
			return Euler(MathF.Atan2(-forward.y, flat) * 180 / MathF.PI, MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, 0);
		}

		public static Quaternion Inverse (Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public static class Mathf
	{
		public static float Clamp (float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01 (float value) => Clamp(value, 0, 1);
		public static float Min (float a, float b) => a < b ? a : b;
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		// Both ends included.
		public static float Range (float min, float max) => min + (max - min) * random.Next(0x1000001) / 0x1000000;

		// The max excluded.
		public static int Range (int min, int max) => max > min ? random.Next(min, max) : min;
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
		public static Color white => new Color(1, 1, 1);
		public static Color red => new Color(1, 0, 0);
		public static Color magenta => new Color(1, 0, 1);
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds (Vector3 center, Vector3 size) => (this.center, this.size) = (center, size);

		public bool Contains (Vector3 point)
		{
			Vector3 d = point - center;
			return MathF.Abs(d.x) <= size.x / 2 && MathF.Abs(d.y) <= size.y / 2 && MathF.Abs(d.z) <= size.z / 2;
		}
	}

	public struct LayerMask
	{
		int value;

		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
		public static implicit operator int (LayerMask mask) { return mask.value; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
		public float distance;
	}

	public static class Physics
	{
		// Nearest BoxCollider on the ray, in the layer mask; a box that the ray starts in is not hit.
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			hit = new RaycastHit { distance = maxDistance };
			foreach (BoxCollider b in Object.FindObjectsOfType<BoxCollider>())
			{
				if ((layerMask & (1 << b.gameObject.layer)) == 0)
					continue;
				Vector3 min = b.transform.position + b.center - b.size / 2;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					float o = ray.origin[i], d = ray.direction[i], t1 = (min[i] - o) / d, t2 = (min[i] + b.size[i] - o) / d;
					if (d == 0 && (o < min[i] || o > min[i] + b.size[i]))
						near = float.PositiveInfinity;
					if (d != 0)
					{
						near = MathF.Max(near, MathF.Min(t1, t2));
						far = MathF.Min(far, MathF.Max(t1, t2));
					}
				}
				if (near >= 0 && near <= far && near <= hit.distance)
					hit = new RaycastHit { transform = b.transform, distance = near };
			}
			return hit.transform != null;
		}
	}

	public class BoxCollider : Component
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	// Stands in for the speakers: a line `object: clip` on standard output when a sound starts.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		float until;
		public bool isPlaying => Time.time < until;

		public void Play ()
		{
			if (clip == null)
				return;
			if (!isPlaying)
				Console.WriteLine(gameObject.name + ": " + clip.name);
			until = Time.time + (loop ? float.PositiveInfinity : clip.length);
		}

		public void PlayOneShot (AudioClip oneShot)
		{
			if (oneShot == null)
				return;
			Console.WriteLine(gameObject.name + ": " + oneShot.name);
			until = MathF.Max(until, Time.time + oneShot.length);
		}

		public void Stop () => until = 0;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play () => isPlaying = true;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class Material : Object
	{
	}

	public class MeshRenderer : Behaviour
	{
		Material[] list = new Material[0];

		// Gives a copy; setting it replaces the list.
		public Material[] sharedMaterials
		{
			get { return (Material[])list.Clone(); }
			set { list = (Material[])value.Clone(); }
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(); }
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe (float time, float value) => (this.time, this.value) = (time, value);
	}

	public class AnimationCurve
	{
		Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) => this.keys = keys;

		// Straight lines between keys, held past the ends.
		public float Evaluate (float time)
		{
			// Unity interpolates with each key's tangents, which Keyframe(time, value) sets to 0,
			// so it eases between keys where this stub draws a straight line.
			if (keys.Length == 0)
				return 0;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time < keys[i].time)
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
			return keys[keys.Length - 1].value;
		}
	}

	// Moves straight toward its destination each frame while not stopped.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		Vector3? target;
		bool stopped;

		public Vector3 destination
		{
			get { return target ?? transform.position; }
			set { target = value; }
		}

		public void Stop () => stopped = true;
		public void Resume () => stopped = false;

		void Update ()
		{
			// No navigation mesh, walls or acceleration here; Unity's agent follows a path planned
			// on a baked mesh.
			Vector3 d = destination - transform.position;
			if (!stopped)
				transform.position += d.magnitude < speed * Time.deltaTime ? d : d.normalized * speed * Time.deltaTime;
		}
	}

	// Records what is drawn, in Gizmos.drawn.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static readonly List<(string shape, Color color, Vector3 a, Vector3 b)> drawn = new();
		public static void DrawLine (Vector3 from, Vector3 to) => drawn.Add(("line", color, from, to));
		public static void DrawWireSphere (Vector3 center, float radius) => drawn.Add(("sphere", color, center, new Vector3(radius, radius, radius)));
		public static void DrawWireCube (Vector3 center, Vector3 size) => drawn.Add(("cube", color, center, size));
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	// Listeners added count as the level's persistent ones: the level's wiring plays the inspector's part.
	public class UnityEvent
	{
		List<UnityAction> calls = new();
		public void AddListener (UnityAction call) => calls.Add(call);

		public void Invoke ()
		{
			foreach (UnityAction call in calls.ToArray())
				call();
		}

		public int GetPersistentEventCount () => calls.Count;
		public Object GetPersistentTarget (int index) => calls[index].Target as Object;
	}
}
