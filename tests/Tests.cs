/*
 * Checks the game's behaviours as xUnit facts against a stepped host. Each fact builds a small
 * scene with the static Level builders, moves time forward with Host.Step, and sets input with
 * Host.Hold. It then asserts on component fields and transforms, and on the lines that audio
 * playback writes to the console. The constructor resets shared static state before every fact.
 * Parallel execution is turned off for the assembly because those statics and the redirected
 * Console.Out are shared by all facts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the few objects it needs with the example's level builders and steps frames.
public class Tests
{
	/// <summary>
	/// xUnit builds a new instance for every fact, so this runs before each one. It clears
	/// LightEntity.active and Host.quit, releases input with Hold(0), and loads a builder that adds
	/// nothing.
	/// </summary>
	public Tests ()
	{
		LightEntity.active = Host.quit = false;
		Host.Hold(0);
		Host.Load(() => { });
	}

	/// <summary>
	/// The number of equal frames is seconds times fps, rounded. For example, 0.25 s at 60 fps is
	/// 15 steps of 1/60 s, and 300 s at 10 fps is 3000 steps of 0.1 s.
	/// </summary>
	static void Run (float seconds, float fps = 60)
	{
		for (int i = (int)MathF.Round(seconds * fps); i > 0; i--)
			Host.Step(1 / fps);
	}

	// What the speakers play meanwhile.
	static string Listen (float seconds, float fps = 60)
	{
		// Console.Out is swapped for a StringWriter only while Run steps, so the returned text
		// holds just the lines written in this window, such as "door: door close". The original
		// writer is restored afterwards.
		TextWriter console = Console.Out;
		StringWriter heard = new StringWriter();
		Console.SetOut(heard);
		Run(seconds, fps);
		Console.SetOut(console);
		return heard.ToString();
	}

	static void Near (float expected, float actual)
	{
		// Accepts a value within 0.02 of expected, so Near(-0.38f, y) passes for any y from -0.40
		// to -0.36.
		Assert.InRange(actual, expected - 0.02f, expected + 0.02f);
	}

	static int Creatures ()
	{
		// Counts the NPCBase components that FindObjectsOfType returns. The spawner fact uses this
		// to see whether a creature appeared.
		return UnityEngine.Object.FindObjectsOfType<NPCBase>().Length;
	}

	[Fact]
	public void EOnAUseableInReachUsesIt ()
	{
		Player(new Vector3(0, 1, 0));
		Door door = DoorAt("door", new Vector3(0, 0, 3), false);
		// This button is off-axis and within reach. The second one, at z=4 beyond the door, must
		// never be used, so far has to stay 0.
		ButtonAt(new Vector3(0.5f, 1.6f, 1.5f), door.Toggle);
		int far = 0;
		ButtonAt(new Vector3(0, 1.6f, 4), () => far++);
		Hands();
		Run(0.1f);
		// E is held after a 0.1 s settle. The following 0.6 s must cover the use and the whole
		// slide, leaving the door open and idle with its upper leaf at 1.3.
		Host.Hold(0, KeyCode.E);
		Run(0.6f);
		Assert.True(door.open && !door.busy);
		Assert.Equal(1.3f, door.door_upper.transform.localPosition.y);
		Assert.Equal(0, far);
	}

	[Fact]
	public void AmbiencePlaysOnIdleSourcesAndKeepsRescheduling ()
	{
		AmbienceManager a = Thing("amb", Vector3.zero).AddComponent<AmbienceManager>();
		a.sources = new[] { Source("amb", a.transform) };
		a.clips = new[] { Clip("drip", 0.5f) };
		// With a delay of 1 to 2 s, nothing plays in the first 0.95 s, but a drip arrives within
		// the next 1.1 s, prefixed by the source name "amb".
		a.delay = new Vector2(1, 2);
		Assert.DoesNotContain("drip", Listen(0.95f));
		Assert.Contains("amb: drip", Listen(1.1f));
		// A 100 s clip keeps the only source busy, and no drip is heard for 10 s. After Stop, a
		// drip comes within 2.1 s, which is just past the 2 s upper delay.
		a.sources[0].PlayOneShot(Clip("wind", 100));
		Assert.DoesNotContain("drip", Listen(10));
		a.sources[0].Stop();
		Assert.Contains("drip", Listen(2.1f));
	}

	[Fact]
	public void DoorSnapsAtStartAndSlidesWhenToggled ()
	{
		Player(new Vector3(-5, 1, 0));
		// A door created open must already sit at 1.3 within 0.1 s. The closed one stays at 0.
		Door open = DoorAt("open", new Vector3(5, 0, 0), true);
		Door door = DoorAt("door", Vector3.zero, false);
		Kino.AnalogGlitch glitch = Glitch(0).GetComponent<Kino.AnalogGlitch>();
		Run(0.1f);
		Assert.Equal(1.3f, open.door_upper.transform.localPosition.y);
		Assert.Equal(0, door.door_lower.transform.localPosition.y);
		door.Toggle();
		Run(0.25f);
		// The second Toggle arrives while the slide is still moving, and the lower leaf is read
		// before any further step. 0.3 s later openT is exactly 1, so the door still finished
		// opening.
		door.Toggle();
		Near(-0.38f, door.door_lower.transform.localPosition.y);
		Run(0.3f);
		Assert.Equal(1, door.openT);
		door.Toggle();
		// The closing sound must come more than 0.1 s and at most 0.15 s after the third Toggle.
		// By then the upper leaf is back at zero and the shake exceeds 0.4.
		Assert.DoesNotContain("door close", Listen(0.1f));
		Assert.Contains("door: door close", Listen(0.05f));
		Assert.Equal(Vector3.zero, door.door_upper.transform.localPosition);
		Assert.True(glitch.horizontalShake > 0.4f);
	}

	[Fact]
	public void ShutDoorKillsCreaturesOnTheFarSideOnlyAndShakes ()
	{
		Player(new Vector3(0, 1, -3));
		Door door = DoorAt("door", Vector3.zero, false);
		Kino.AnalogGlitch glitch = Glitch(0).GetComponent<Kino.AnalogGlitch>();
		int deaths = 0;
		// Both creatures are 0.3 units from the door plane, one on each side. Only the one beyond
		// the door, away from the player at z=-3, may die, so deaths must be 1.
		Face far = Creature<Face>("far", new Vector3(0, 1, 0.3f), false);
		Face near = Creature<Face>("near", new Vector3(1, 1, -0.3f), false);
		far.onDeath = near.onDeath = () => deaths++;
		// Within two 1/60 s frames, the closed door must bang, kill, start its particle system and
		// shake the screen.
		Assert.Contains("door: bang", Listen(2 / 60f));
		Assert.True(!far && near && deaths == 1 && door.psys.isPlaying);
		Assert.True(glitch.horizontalShake > 0.4f);
		// 0.4 s later the shake has decayed to exactly 0.
		Run(0.4f);
		Assert.Equal(0, glitch.horizontalShake);
	}

	[Fact]
	public void SpawnDoorShutsForGoodBehindThePlayer ()
	{
		PlayerController player = Player(new Vector3(0, 1, 0));
		Door spawn = DoorAt("spawn", new Vector3(0, 0, 1.5f), true, true);
		Glitch(0);
		Run(0.1f);
		// While a spawn door (fourth argument true) is open, lights stay inactive.
		Assert.True(spawn.open && !LightEntity.active);
		// The player passes the door at z=1.5 to z=3.1 and then goes back. The spawn door must
		// then report destroyed, with lights active and the upper leaf closed at zero.
		player.transform.position = new Vector3(0, 1, 3.1f);
		Run(0.1f);
		player.transform.position = Vector3.zero;
		Run(0.1f);
		Assert.True(!spawn && LightEntity.active);
		Assert.Equal(Vector3.zero, spawn.door_upper.transform.localPosition);

		LightEntity.active = false;
		Door other = DoorAt("other spawn", new Vector3(0, 0, 10), true, true);
		Door door = DoorAt("door", new Vector3(5, 0, 0), true);
		Run(0.1f);
		// Toggling an ordinary door is enough to shut and destroy a spawn door the player never
		// passed, and it also activates the lights.
		door.Toggle();
		Assert.True(!other && LightEntity.active);
		Assert.Equal(Vector3.zero, other.door_lower.transform.localPosition);
	}

	[Fact]
	public void LightsCycleOnceActive ()
	{
		LightEntity on = Lamp(Vector3.zero, LightEntity.State.On);
		LightEntity off = Lamp(Vector3.zero, LightEntity.State.Off);
		LightEntity permanent = Lamp(Vector3.zero, LightEntity.State.On, true);
		Light bulb = on.GetComponentInChildren<Light>();
		// 3000 steps of 0.1 s with LightEntity.active false leave both states exactly as created.
		Run(300, 10);
		Assert.Equal((LightEntity.State.On, LightEntity.State.Off), (on.state, off.state));
		LightEntity.active = true;
		Host.Step(0.1f);
		// One step after activation, the lamp that was On flickers and the one that was Off turns
		// On.
		Assert.Equal((LightEntity.State.Flicker, LightEntity.State.On), (on.state, off.state));
		// Twenty samples taken 0.1 s apart must include intensities of both 1 and 6.
		float[] seen = Enumerable.Range(0, 20).Select(i => { Host.Step(0.1f); return bulb.intensity; }).ToArray();
		Assert.Contains(1, seen);
		Assert.Contains(6, seen);
		// Steps until flickering ends, capped at 200 steps (20 s). Afterwards the bulb is enabled
		// exactly when the state is On, and the permanent lamp never left On.
		for (int i = 0; i < 200 && on.state == LightEntity.State.Flicker; i++)
			Host.Step(0.1f);
		Assert.Equal(bulb.enabled, on.state == LightEntity.State.On);
		Assert.Equal(LightEntity.State.On, permanent.state);
	}

	[Fact]
	public void DarknessCountsForAPlayerInSightWithinTenUnits ()
	{
		Player(new Vector3(0, 1, 0));
		LightEntity light = Lamp(new Vector3(0, 3, 3), LightEntity.State.Off);
		LightEntity walled = Lamp(new Vector3(0, 3, -4), LightEntity.State.Off);
		Box("Wall", new Vector3(0, 1.5f, -2), new Vector3(4, 4, 0.2f));
		LightEntity far = Lamp(new Vector3(0, 3, 12), LightEntity.State.Off);
		LightEntity friend = Lamp(new Vector3(0, 3, 4), LightEntity.State.Off);
		Run(0.1f);
		// From the player at (0,1,0), the first lamp is about 3.6 units away and in sight, so it
		// scores 1. The second is behind the wall at z=-2. The third is about 12.2 units away. The
		// last two both score 0.
		Assert.Equal((1, 0, 0), (light.GetDarknessValue(), walled.GetDarknessValue(), far.GetDarknessValue()));
		// One flickering friend lowers a dark lamp's value to 0.2. A lamp that is On scores 0.
		friend.state = LightEntity.State.Flicker;
		light.friends = new[] { friend };
		Assert.Equal(0.2f, light.GetDarknessValue());
		light.state = LightEntity.State.On;
		Assert.Equal(0, light.GetDarknessValue());
	}

	[Fact]
	public void DarknessDrivesTheGlitchAndTheLanternCutsIt ()
	{
		Player(new Vector3(0, 1, 0));
		LightEntity light = Lamp(new Vector3(0, 3, 2), LightEntity.State.Off);
		GlitchManager g = Glitch(0.2f);
		Run(1);
		// After 1 s near a dark lamp, the glitch level is 1 and health is 0.6. Scan line jitter is
		// expected at 0.5 * 1.6 + 0.12 = 0.92, with static1 at full volume.
		Near(1, g.glitchLevel);
		Near(0.6f, g.health);
		Near(0.5f * 1.6f + 0.12f, g.GetComponent<Kino.AnalogGlitch>().scanLineJitter);
		Near(1, g.static1.volume);
		Near(0.1f, g.GetComponent<Kino.DigitalGlitch>().intensity);
		// A lantern one unit ahead of the player halves the glitch level to 0.5 and silences
		// static2.
		GameObject.Find("Lantern").transform.position = new Vector3(0, 1.6f, 1);
		Run(0.1f);
		Near(0.5f, g.glitchLevel);
		Near(0, g.static2.volume);
		light.state = LightEntity.State.On;
		Run(2);
		// After 2 s with the lamp On, health is 0.415 and insanity 0.548. The heartbeat volume
		// must equal insanity exactly.
		Near(0.415f, g.health);
		Near(0.548f, g.insanity);
		Assert.Equal(g.insanity, g.heartbeat.volume);
	}

	[Fact]
	public void DeathEndsTheGameAndEscapeThenQuits ()
	{
		Player(new Vector3(0, 1, 0));
		LightEntity light = Lamp(new Vector3(0, 3, 2), LightEntity.State.Off);
		GlitchManager g = Glitch(0.995f);
		// Starting at 0.995 with canDie false, health tops out at 1 without the static burst.
		// Escape held at that time does not set Host.quit.
		g.canDie = false;
		Host.Hold(0, KeyCode.Escape);
		Assert.DoesNotContain("static3", Listen(0.5f));
		Assert.True(!Host.quit && g.health == 1);
		g.canDie = true;
		Host.Hold(0);
		// Once death is allowed and keys are released, the burst sounds within 0.1 s and digital
		// glitch intensity is 1.
		Assert.Contains("static3: static burst", Listen(0.1f));
		Assert.Equal(1, g.GetComponent<Kino.DigitalGlitch>().intensity);
		light.state = LightEntity.State.On;
		Run(1);
		// A lit lamp for 1 s leaves health at 1. After death, holding Escape then sets Host.quit.
		Assert.Equal(1, g.health);
		Host.Hold(0, KeyCode.Escape);
		Run(0.1f);
		Assert.True(Host.quit);
	}

	[Fact]
	public void FaceWalksToThePlayerAndKills ()
	{
		Player(new Vector3(0, 1, 0));
		Face face = Creature<Face>("Face", new Vector3(0, 1, 6), false);
		Glitch(0);
		Assert.DoesNotContain("static3", Listen(0.5f));
		// From 6 units away, the face covers 1.6 to 1.8 units in 0.5 s, about 3.2 to 3.6 units per
		// second. It reaches the player and triggers the burst within the next 1.2 s.
		Assert.InRange(face.transform.position.z, 4.2f, 4.4f);
		Assert.Contains("static3", Listen(1.2f));
	}

	[Fact]
	public void SpawnerPutsACreatureAtAFarDarkLightOutOfSight ()
	{
		// The player and both creature agents are frozen, so every position below stays fixed.
		Player(new Vector3(0, 1, 0)).walkSpeed = 0;
		LightEntity light = Lamp(new Vector3(0, 3, 30), LightEntity.State.Off);
		GameObject wall = Box("Wall", new Vector3(0, 1.5f, 15), new Vector3(4, 4, 0.2f));
		NPCSpawner spawner = Spawner();
		spawner.face.GetComponent<NavMeshAgent>().speed = spawner.trump.GetComponent<NavMeshAgent>().speed = 0;
		Glitch(0);
		Run(1);
		light.enabled = false;
		// With LightEntity.active false, 60 s spawn nothing.
		Run(60, 10);
		Assert.Equal(0, Creatures());
		LightEntity.active = true;
		// Applies one condition, runs 41 s at 10 fps, expects no creature, then undoes the
		// condition. The five calls each break one requirement: not permanent, no friends, out of
		// sight, Off, and farther than about 19 units.
		void Spoiled (Action spoil, Action mend)
		{
			spoil();
			Run(41, 10);
			Assert.Equal(0, Creatures());
			mend();
		}
		Spoiled(() => light.permanent = true, () => light.permanent = false);
		Spoiled(() => light.friends = new[] { light }, () => light.friends = new LightEntity[0]);
		Spoiled(() => wall.SetActive(false), () => wall.SetActive(true));
		Spoiled(() => light.state = LightEntity.State.Flicker, () => light.state = LightEntity.State.Off);
		Spoiled(() => light.transform.position = new Vector3(0, 3, 19), () => light.transform.position = new Vector3(0, 3, 30));
		// With every condition restored, 41 s produce exactly one Face at (0,2,30), one unit below
		// the lamp.
		Run(41, 10);
		Face face = Assert.Single(UnityEngine.Object.FindObjectsOfType<Face>());
		Assert.Equal(new Vector3(0, 2, 30), face.transform.position);
		// Another 41 s add nothing while that face lives.
		Run(41, 10);
		Assert.Equal(1, Creatures());
		face.Die();
		// After the face dies with D, U, M and P held, the single new creature must be a Trump.
		Host.Hold(0, KeyCode.D, KeyCode.U, KeyCode.M, KeyCode.P);
		Run(41, 10);
		Assert.Equal(1, Creatures());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Trump>());
	}

	[Fact]
	public void TrumpWallsThePlayerOffAfterSeeingThemForTwoSeconds ()
	{
		Player(new Vector3(0, 1, 0));
		GameObject block = Box("Wall", new Vector3(0, 1.5f, 3), new Vector3(4, 4, 0.2f));
		Thing("far spot", new Vector3(0, 1, 8)).AddComponent<WallPosition>();
		GameObject spot = Thing("spot", new Vector3(0.5f, 1, 5));
		spot.AddComponent<WallPosition>();
		spot.transform.rotation = Quaternion.Euler(0, 90, 0);
		Trump trump = Creature<Trump>("Trump", new Vector3(0, 1, 10), false);
		trump.GetComponent<NavMeshAgent>().speed = 0;
		trump.wallPrefab = Box("TrumpWall", Vector3.zero, new Vector3(4, 3, 0.2f));
		trump.wallPrefab.SetActive(false);
		// Sight is blocked for 3 s and then cleared. No wall may exist after 1.9 s, but one must
		// exist by 2.1 s.
		Run(3);
		block.SetActive(false);
		Run(1.9f);
		Assert.Null(GameObject.Find("TrumpWall"));
		Run(0.2f);
		GameObject wall = GameObject.Find("TrumpWall");
		// The wall takes the pose of the z=5 spot rather than the one at z=8, and the Trump
		// deactivates itself. The inactive prefab is not found, so exactly one active TrumpWall
		// exists.
		Assert.Equal((spot.transform.position, spot.transform.rotation), (wall.transform.position, wall.transform.rotation));
		Assert.False(trump.gameObject.activeSelf);
		Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "TrumpWall");
	}

	[Fact]
	public void EyesOpenInTheDarkOutOfReachAndKill ()
	{
		PlayerController player = Player(new Vector3(0, 1, 0));
		Glitch(0);
		LightEntity light = Lamp(new Vector3(0, 3, 10), LightEntity.State.On);
		Eye eye = Eyes(new Vector3(0, 1, 10), light).eyes[0];
		// Steps 0.1 s and then compares the eye's active flag with the expected value.
		void Check (bool open)
		{
			Run(0.1f);
			Assert.Equal(open, eye.gameObject.activeSelf);
		}
		// The eye stays shut while the lamp is lit, while the player is inside playerBounds, and
		// while the player is 4 units away. It opens at 10 units in the dark.
		Check(false);
		eye.playerBounds = new Bounds(Vector3.zero, new Vector3(30, 30, 30));
		light.Switch(false);
		Check(false);
		eye.playerBounds = new Bounds();
		player.transform.position = new Vector3(0, 1, 6);
		Check(false);
		player.transform.position = Vector3.zero;
		Check(true);
		player.transform.position = eye.transform.position;
		// Standing on an open eye triggers the static burst.
		Assert.Contains("static3", Listen(0.1f));
		player.transform.position = Vector3.zero;
		light.Switch(true);
		Check(false);
		light.Switch(false);
		// A closed door placed near the eye bangs exactly once within 1 s. The eye survives but
		// ends shut.
		DoorAt("door", new Vector3(1.5f, 0, 10.8f), false);
		Assert.Single(Listen(1).Split('\n'), s => s.Contains("bang"));
		Assert.True(eye && !eye.gameObject.activeSelf);
	}

	[Fact]
	public void PaleManShowsToAPlayerChasedWithinSixUnitsInItsAreaWithoutTheLantern ()
	{
		PlayerController player = Player(new Vector3(0, 1, 0));
		GlitchManager g = Glitch(0);
		GameObject lantern = GameObject.Find("Lantern");
		PaleMan pale = Pale(new Vector3(0, 1, 1));
		GameObject chaser = Thing("chaser", new Vector3(0, 1, 7), null, "Chaser");
		// The chaser is tagged "Chaser" and starts 7 units from the player. Even with onOverride
		// set, that does not count as being chased.
		Run(25, 10);
		pale.onOverride = true;
		Run(0.1f);
		Assert.False(g.isChased);
		chaser.transform.position = new Vector3(0, 1, 3);
		player.transform.position = new Vector3(0, 1, 4);
		Run(0.1f);
		player.transform.position = Vector3.zero;
		// The chaser is 3 units away at this point, but a lantern one unit from the player keeps
		// the pale man hidden.
		lantern.transform.position = new Vector3(0, 1, 1);
		Run(0.1f);
		Assert.False(pale.paleMan.activeSelf);
		lantern.transform.position = new Vector3(0, 1, 100);
		// Moving the lantern away brings the whisper within 0.1 s, shows the pale man and marks
		// the player chased. The whisper recurs within 3 s.
		Assert.Contains("PaleMan: whisper", Listen(0.1f));
		Assert.True(pale.paleMan.activeSelf && g.isChased);
		Assert.Contains("PaleMan: whisper", Listen(3));

		pale.paleMan.SetActive(false);
		pale.onOverride = false;
		// After it is hidden and the override is cleared, it must show again within 101 s.
		Run(101, 10);
		Assert.True(pale.paleMan.activeSelf);
	}

	[Fact]
	public void LeftButtonHoldsABodyThatWallsPullIn ()
	{
		Player(new Vector3(0, 1, 0));
		GameObject box = Thing("box", new Vector3(0, 1.6f, 1.3f));
		Rigidbody body = box.AddComponent<Rigidbody>();
		Box("glass", new Vector3(0, 1.5f, 1), new Vector3(4, 4, 0.2f), 0);
		Hands();
		Host.Hold(0, KeyCode.Mouse0);
		Run(0.1f);
		// The box, beyond the glass built with a last argument of 0, is still grabbed. It is
		// parented to the main camera, made kinematic and kept at local depth 1.3.
		Assert.True(box.transform.parent == Camera.main.transform && body.isKinematic);
		Near(1.3f, box.transform.localPosition.z);
		Box("Wall", new Vector3(0, 1.5f, 1.1f), new Vector3(4, 4, 0.2f));
		Run(0.1f);
		// A wall at z=1.1 pulls the held box in to local depth 0.8. Releasing the button unparents
		// it and restores physics.
		Near(0.8f, box.transform.localPosition.z);
		Host.Hold(0);
		Run(0.1f);
		Assert.True(box.transform.parent == null && !body.isKinematic);
	}

	[Fact]
	public void ThiefStealsWhenHeldTooLongAndHides ()
	{
		Player(new Vector3(0, 1, 0));
		Jew thief = Thief(new Vector3(0, 1.6f, 1.5f));
		thief.holdTicks = 3;
		GameObject spot = Thing("spot", new Vector3(5, 0.5f, 5), null, "JewSpot");
		Host.Step(1);
		Hands();
		Host.Hold(0, KeyCode.Mouse0);
		Host.Step(0.01f);
		Host.Step(1);
		// After one 0.01 s step and one 1 s step of holding, holdTicks has fallen from 3 to 1 and
		// the normal renderer still shows.
		Assert.True(thief.holdTicks == 1 && thief.normal.enabled);
		// One more 1 s step makes it laugh, swap to the jew renderer and reset holdTicks to
		// between 5 and 9.
		Assert.Contains("Jew: laugh", Listen(1, 1));
		Assert.True(!thief.normal.enabled && thief.jew.enabled);
		Assert.InRange(thief.holdTicks, 5, 9);
		Run(2.1f);
		Assert.Null(thief.transform.parent);
		// Within 2.1 s it detaches and moves exactly onto the object tagged "JewSpot", showing its
		// normal renderer again.
		Assert.Equal(spot.transform.position, thief.transform.position);
		Assert.True(thief.normal.enabled);
	}

	[Fact]
	public void KeySlotDeniesWithoutTheCardAndOpensOnceWithIt ()
	{
		GameObject card = Thing("Card", new Vector3(5, 1, 5));
		MeshRenderer visible = card.AddComponent<MeshRenderer>();
		int opened = 0;
		KeySlot slot = Slot(Vector3.zero, card, () => opened++);
		Run(0.1f);
		slot.Use();
		// With the card 5 units away, Use shows the denied material in slot 1.
		Assert.Equal(slot.denied, slot.render.sharedMaterials[1]);
		Run(1);
		float revert = slot.revertTime;
		slot.Use();
		// A second Use 1 s later leaves revertTime unchanged. 1.1 s after that, slot 1 is back to
		// idle.
		Assert.Equal(revert, slot.revertTime);
		Run(1.1f);
		Assert.Equal(slot.idle, slot.render.sharedMaterials[1]);
		visible.enabled = false;
		card.transform.position = new Vector3(0, 0, 0.5f);
		Run(0.1f);
		// A card with its renderer disabled does not open the slot, even 0.5 units away.
		Assert.Equal(0, opened);
		visible.enabled = true;
		Assert.Contains("KeySlot: access", Listen(3));
		// Once the renderer is enabled again, access sounds within 3 s and the action runs exactly
		// once.
		Assert.Equal(1, opened);
	}

	[Fact]
	public void RestartButtonGivesAFreshLevelAfterDeath ()
	{
		Host.Load(Build);
		GlitchManager dead = GlitchManager.instance;
		dead.Die();
		Host.Hold(2);
		Run(1);
		Host.Hold(0, KeyCode.E);
		Run(0.1f);
		// After death, pressing E replaces GlitchManager.instance. 1 s into the fresh level,
		// health is about 0.19.
		Assert.NotEqual(dead, GlitchManager.instance);
		Run(1);
		Near(0.19f, GlitchManager.instance.health);
	}

	[Fact]
	public void LookAtPlayerFacesAway ()
	{
		Player(new Vector3(0, 1, 0));
		GameObject figure = Thing("figure", new Vector3(3, 1, 4));
		figure.AddComponent<LookAtPlayer>();
		Run(0.1f);
		// The figure sits at (3,0,4) relative to the player, so pointing away from the player
		// gives forward (0.6,0,0.8).
		Near(0.6f, figure.transform.forward.x);
		Near(0.8f, figure.transform.forward.z);
	}

	[Fact]
	public void PlayerWalksTheWayItFacesAndTurnsWithTheMouse ()
	{
		PlayerController player = Player(Vector3.zero);
		Host.Hold(0, KeyCode.W);
		Run(1);
		Host.Hold(1);
		Run(1);
		Host.Hold(0, KeyCode.W);
		Run(1);
		// Walking 1 s, turning during Hold(1), then walking 1 s ends at (3,3). That only fits a
		// speed of 3 per second along +z, then a 90 degree turn to +x.
		Near(3, player.transform.position.x);
		Near(3, player.transform.position.z);
	}

	[Fact]
	public void GizmosShowTheDoorLinesAndTheButtonTarget ()
	{
		Door door = DoorAt("spawn", new Vector3(0, 0, 5), true, true);
		ButtonAt(new Vector3(3, 1, 0), door.Toggle);
		Host.DrawGizmos(null);
		// For the spawn door at z=5, lines sit 1.5 above ground at z=6.5 (magenta) and at 5.5 and
		// 4.5 (red), each running from x=-1 to x=1.
		foreach (float z in new[] { 6.5f, 5.5f, 4.5f })
			Assert.Contains(("line", z > 6 ? Color.magenta : Color.red, new Vector3(-1, 1.5f, z), new Vector3(1, 1.5f, z)), Gizmos.drawn);
		// The button draws a white line from itself to (0,1,5), one unit above the door's base.
		Assert.Contains(("line", Color.white, new Vector3(3, 1, 0), new Vector3(0, 1, 5)), Gizmos.drawn);
	}
}
