/*
 * Creates the level's objects in code and sets their public fields, with Thing as the base helper
 * that Box, Source and the per-feature helpers build on, and Build calling them all. Order matters
 * because the host runs a component's Awake inside AddComponent when its object is active. Fields
 * assigned after AddComponent therefore still hold their defaults during Awake. Camera.main, which
 * Glitch and Hands read, exists only once Player has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Builds the level in code, as a scene would hold it; what a script finds in its Awake is built before it.
public static class Level
{
	/// <summary>
	/// The layer Box gives by default, so walls land on it. Hands turns it into the mask 1 &lt;&lt;
	/// 8 = 256, while the player and creatures use layer 0 and stay out of that mask.
	/// </summary>
	public const int wallLayer = 8;
	/// <summary>
	/// Each door object made by DoorAt, in creation order; in Build that is spawn door, door, slot
	/// door.
	/// </summary>
	public static List<GameObject> doors = new List<GameObject>();

	/// <summary>
	/// The parent is set before localPosition, so position is relative to the parent, or in world
	/// space when parent is null; e.g. the camera at (0, 0.6, 0) under the player at (0, 1, 0) ends
	/// up at (0, 1.6, 0).
	/// </summary>
	public static GameObject Thing (string name, Vector3 position, Transform parent = null, string tag = "Untagged")
	{
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.parent = parent;
		g.transform.localPosition = position;
		return g;
	}

	public static AudioClip Clip (string name, float seconds = 1)
	{
		// 1000 samples a second on one channel make the clip last seconds; e.g. 0.2 gives 200
		// samples, a 0.2 s clip with no sound data.
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}

	public static AnimationCurve Curve (float x0, float y0, float x1, float y1)
	{
		// Two keys, with the value held past either end, so Curve(4, 1, 10, 0) gives 1 at or below
		// 4, 0 at or above 10 and 0.5 at 7.
		return new AnimationCurve(new Keyframe(x0, y0), new Keyframe(x1, y1));
	}

	public static AudioSource Source (string name, Transform parent, AudioClip clip = null)
	{
		// The source sits on its own child object called name at the parent's origin, so that
		// child is the object that plays the clip.
		AudioSource s = Thing(name, Vector3.zero, parent).AddComponent<AudioSource>();
		s.clip = clip;
		return s;
	}

	public static GameObject Box (string name, Vector3 position, Vector3 size, int layer = wallLayer)
	{
		GameObject g = Thing(name, position);
		g.layer = layer;
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	// The player and its camera, tagged as the scripts look for them.
	public static PlayerController Player (Vector3 position)
	{
		// Layer 0 keeps the player's own box out of the wall mask that Hands uses.
		GameObject p = Box("Player", position, new Vector3(0.6f, 2, 0.6f), 0);
		p.tag = "Player";
		// Camera.main looks for the MainCamera tag, so Glitch and Hands must run after this.
		Thing("Camera", new Vector3(0, 0.6f, 0), p.transform, "MainCamera").AddComponent<Camera>();
		return p.AddComponent<PlayerController>();
	}

	// On the camera, after the lights and the lantern.
	public static GlitchManager Glitch (float health)
	{
		GameObject cam = Camera.main.gameObject;
		// GameObject.Find sees active objects only. Build makes its own lantern earlier, so this
		// far-off one at z 100 appears only when Glitch runs without one.
		if (!GameObject.Find("Lantern"))
			Thing("Lantern", new Vector3(0, 0, 100)).AddComponent<Rigidbody>();
		cam.AddComponent<Kino.AnalogGlitch>();
		cam.AddComponent<Kino.DigitalGlitch>();
		// Added after both glitch effects, so they are already on the camera. The fields below are
		// set only after the manager's Awake has run.
		GlitchManager g = cam.AddComponent<GlitchManager>();
		g.canDie = true;
		g.health = health;
		g.falloff = Curve(4, 1, 10, 0);
		g.scanlineFalloff = Curve(0, 0, 1, 0.5f);
		g.verticalFalloff = Curve(0, 0, 1, 0.2f);
		g.horizontalFalloff = Curve(0, 0, 1, 0.3f);
		g.colorDriftFalloff = Curve(0, 0, 1, 0.4f);
		g.lanternFalloff = Curve(2, 0.5f, 3, 0);
		g.digitalFalloff = Curve(0.5f, 0, 1, 0.5f);
		g.static1Falloff = Curve(0, 0, 1, 1);
		g.static2Falloff = Curve(0.5f, 0, 1, 1);
		g.static1 = Source("static1", cam.transform, Clip("static", 2));
		g.static2 = Source("static2", cam.transform, Clip("static", 2));
		g.static3 = Source("static3", cam.transform, Clip("static burst", 3));
		g.heartbeat = Source("heartbeat", cam.transform, Clip("heartbeat", 1));
		return g;
	}

	// On the camera, after every rigidbody.
	public static Pickup Hands ()
	{
		Pickup p = Camera.main.gameObject.AddComponent<Pickup>();
		p.pickupDist = 1.5f;
		p.pickupRadius = 1;
		p.wallLayer = 1 << wallLayer;
		return p;
	}

	public static Door DoorAt (string name, Vector3 position, bool open, bool spawnDoor = false)
	{
		GameObject g = Thing(name, position);
		// Door wakes as it is added, before the fields below are set. Its two halves are empty
		// children at the door's origin.
		Door d = g.AddComponent<Door>();
		d.open = open;
		d.spawnDoor = spawnDoor;
		d.npcKillDist = 0.5f;
		d.triggerDist = 1.5f;
		d.door_upper = Thing("upper", Vector3.zero, g.transform);
		d.door_lower = Thing("lower", Vector3.zero, g.transform);
		d.sfx_open = Clip("door open", 0.5f);
		d.sfx_close = Clip("door close");
		d.sfx_bang = Clip("bang");
		d.source = g.AddComponent<AudioSource>();
		d.psys = g.AddComponent<ParticleSystem>();
		// Registered only after every field is set; Program reads Door.open through this list.
		doors.Add(g);
		return d;
	}

	public static Button ButtonAt (Vector3 position, UnityAction use)
	{
		Button b = Thing("Button", position, null, "Useable").AddComponent<Button>();
		b.action = new UnityEvent();
		b.action.AddListener(use);
		return b;
	}

	public static LightEntity Lamp (Vector3 position, LightEntity.State state, bool permanent = false, params LightEntity[] friends)
	{
		GameObject g = Thing("Light", position);
		Thing("bulb", Vector3.zero, g.transform).AddComponent<Light>();
		g.AddComponent<AudioSource>();
		LightEntity l = g.AddComponent<LightEntity>();
		l.state = state;
		l.permanent = permanent;
		l.friends = friends;
		l.flickerSFX = Clip("flicker");
		l.toggleSFX = Clip("click", 0.2f);
		return l;
	}

	// A creature; a prefab is kept inactive.
	public static T Creature<T> (string name, Vector3 position, bool prefab) where T : NPCBase, new()
	{
		GameObject g = Box(name, position, new Vector3(0.6f, 2, 0.6f), 0);
		g.tag = "Chaser";
		// A prefab stays inactive, so the host neither wakes nor finds it. NavMeshAgent is added
		// before T, so a non-prefab creature already has its agent when it wakes.
		g.SetActive(!prefab);
		g.AddComponent<NavMeshAgent>();
		T npc = g.AddComponent<T>();
		npc.attackRange = 1;
		return npc;
	}

	public static NPCSpawner Spawner ()
	{
		NPCSpawner s = Thing("Spawner", Vector3.zero).AddComponent<NPCSpawner>();
		s.face = Creature<Face>("Face", Vector3.zero, true);
		Trump t = Creature<Trump>("Trump", Vector3.zero, true);
		// Box leaves the wall prefab active, so it is switched off next; Physics.Raycast sees only
		// active objects and skips its collider.
		t.wallPrefab = Box("TrumpWall", Vector3.zero, new Vector3(4, 3, 0.2f));
		t.wallPrefab.SetActive(false);
		s.trump = t;
		return s;
	}

	public static EyeGroup Eyes (Vector3 position, params LightEntity[] lights)
	{
		EyeGroup g = Thing("EyeGroup", position).AddComponent<EyeGroup>();
		// The eye is not parented, so this offset is in world space; e.g. a group at (0, 1, 28)
		// puts the eye at (1.5, 1.5, 29).
		GameObject e = Thing("Eye", position + new Vector3(1.5f, 0.5f, 1));
		e.AddComponent<MeshRenderer>();
		Eye eye = e.AddComponent<Eye>();
		eye.attackRange = 1;
		eye.playerBounds = new Bounds(Vector3.zero, new Vector3(3, 3, 3));
		g.eyes = new[] { eye };
		g.lights = lights;
		g.playerMaxRange = 5;
		return g;
	}

	public static PaleMan Pale (Vector3 position)
	{
		GameObject g = Thing("PaleMan", position);
		PaleMan p = g.AddComponent<PaleMan>();
		p.triggerArea = new Bounds(Vector3.zero, new Vector3(4, 3, 4));
		p.paleMan = Thing("figure", new Vector3(0, 0, 2), g.transform);
		p.paleMan.AddComponent<LookAtPlayer>();
		p.paleMan.SetActive(false);
		p.lanternMinRange = 3;
		p.audio = Source("PaleMan", g.transform, Clip("whisper", 3));
		return p;
	}

	public static Jew Thief (Vector3 position)
	{
		GameObject g = Thing("Jew", position);
		g.AddComponent<Rigidbody>();
		Jew j = g.AddComponent<Jew>();
		j.normal = Thing("normal", Vector3.zero, g.transform).AddComponent<MeshRenderer>();
		j.jew = Thing("thief", Vector3.zero, g.transform).AddComponent<MeshRenderer>();
		j.jew.enabled = false;
		j.src = g.AddComponent<AudioSource>();
		j.src.clip = Clip("laugh", 2);
		j.minTicks = 5;
		j.maxTicks = 10;
		return j;
	}

	public static KeySlot Slot (Vector3 position, GameObject card, UnityAction use)
	{
		GameObject g = Thing("KeySlot", position, null, "Useable");
		KeySlot k = g.AddComponent<KeySlot>();
		k.idle = new Material { name = "idle" };
		k.denied = new Material { name = "denied" };
		k.access = new Material { name = "access" };
		k.render = g.AddComponent<MeshRenderer>();
		// Slot 1 holds idle. sharedMaterials stores a copy of this array, so changing the array
		// later needs a new assignment.
		k.render.sharedMaterials = new[] { new Material(), k.idle };
		k.deniedsfx = Clip("denied");
		k.accesssfx = Clip("access");
		k.source = g.AddComponent<AudioSource>();
		k.card = card;
		k.range = 1;
		k.action = new UnityEvent();
		k.action.AddListener(use);
		return k;
	}

	// A corridor along +z: the spawn room, a button door, a key slot door, lights, the creatures' places.
	public static void Build ()
	{
		// doors is static and survives a reload through Application.LoadLevel, so it is emptied
		// before the doors are made again.
		doors.Clear();
		Player(new Vector3(0, 1, 0));
		// The side walls at x ±2 are 52 long around z 25, so they run from z -1 to 51. The cross
		// wall at z 35 closes the corridor.
		Box("Wall", new Vector3(-2, 1.5f, 25), new Vector3(0.2f, 3, 52));
		Box("Wall", new Vector3(2, 1.5f, 25), new Vector3(0.2f, 3, 52));
		Box("Wall", new Vector3(0, 1.5f, 35), new Vector3(4, 3, 0.2f));
		DoorAt("spawn door", new Vector3(0, 0, 1.5f), true, true);
		// DoorAt runs as the argument, so the door at z 12 exists before the button at z 10.5
		// takes its Toggle.
		ButtonAt(new Vector3(0.5f, 1.6f, 10.5f), DoorAt("door", new Vector3(0, 0, 12), false).Toggle);
		Door slotDoor = DoorAt("slot door", new Vector3(0, 0, 22), false);
		GameObject card = Thing("Card", new Vector3(-0.5f, 1.4f, 16));
		card.AddComponent<Rigidbody>();
		card.AddComponent<MeshRenderer>();
		Slot(new Vector3(1.9f, 1.6f, 20), card, slotDoor.Open);
		// Made before Glitch, so Glitch finds it and makes no far-off lantern.
		Thing("Lantern", new Vector3(0, 1.6f, 6)).AddComponent<Rigidbody>();
		Thief(new Vector3(-0.5f, 1.4f, 13));
		foreach (float z in new[] { 3f, 18f, 30f })
			Thing("spot", new Vector3(-1, 0.5f, z), null, "JewSpot");

		Lamp(new Vector3(0, 3, 0), LightEntity.State.On, true);
		Lamp(new Vector3(0, 3, 8), LightEntity.State.On);
		LightEntity friend = Lamp(new Vector3(0, 3, 18), LightEntity.State.On);
		Lamp(new Vector3(0, 3, 16), LightEntity.State.Flicker, false, friend);
		Eyes(new Vector3(0, 1, 28), Lamp(new Vector3(0, 3, 28), LightEntity.State.On));
		Lamp(new Vector3(0, 3, 45), LightEntity.State.Off);

		Spawner();
		Thing("wall spot", new Vector3(0, 1, 30)).AddComponent<WallPosition>();
		Thing("wall spot", new Vector3(0, 1, 40)).AddComponent<WallPosition>();
		Pale(new Vector3(0, 1, 24));
		AmbienceManager a = Thing("Ambience", new Vector3(0, 2, 20)).AddComponent<AmbienceManager>();
		a.sources = new[] { Source("ambience", a.transform), Source("ambience", a.transform) };
		a.clips = new[] { Clip("drip", 2), Clip("creak", 2) };
		a.delay = new Vector2(5, 15);

		GlitchManager g = Glitch(0.3f);
		// loop is set before Play so these sources keep playing; the host's AudioSource fixes its
		// end time from loop when Play is called.
		g.static1.loop = g.static2.loop = g.heartbeat.loop = true;
		g.static1.Play();
		g.static2.Play();
		g.heartbeat.Play();
		Hands();
		ButtonAt(new Vector3(0, 1.6f, -1.5f), g.RestartGame);
	}
}
