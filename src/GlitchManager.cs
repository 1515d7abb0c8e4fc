/*
 * Central per-frame player state, reached through the static instance set in Awake. Each frame it
 * derives glitchLevel from the darkest nearby light minus the lantern's effect. It then moves
 * health and insanity from that level, drives the Kino glitch filters and static audio, and
 * triggers death when both health and glitch are high. NPCs call Die through Attack. NPCSpawner
 * reads the lights array, and PaleMan reads isChased and lantern.
 */
using UnityEngine;
using System.Collections;

public class GlitchManager : MonoBehaviour 
{
	public static GlitchManager instance;
	public bool canDie = false;
	public AnimationCurve falloff;
	public AnimationCurve scanlineFalloff;
	public AnimationCurve verticalFalloff;
	public AnimationCurve horizontalFalloff;
	public AnimationCurve colorDriftFalloff;
	public AnimationCurve lanternFalloff;
	public AnimationCurve digitalFalloff;
	public float glitchLevel;

	Kino.AnalogGlitch analogGlitch;
	Kino.DigitalGlitch digitalGlitch;
	[HideInInspector]
	public LightEntity[] lights;

	public float health;
	public float insanity;
	[HideInInspector]
	public GameObject lantern;
	float shake;
	[HideInInspector]
	public bool isChased;
	bool dead;

	public AudioSource static1;
	public AudioSource static2;
	public AudioSource static3;
	public AudioSource heartbeat;
	public AnimationCurve static1Falloff;
	public AnimationCurve static2Falloff;

	void Awake ()
	{
		instance = this;
		analogGlitch = GetComponentInChildren<Kino.AnalogGlitch>();
		digitalGlitch = GetComponentInChildren<Kino.DigitalGlitch>();
		// Lights and the lantern are collected once, so lights created after Awake never affect
		// glitchLevel or spawning.
		lights = FindObjectsOfType<LightEntity>();
		lantern = GameObject.Find("Lantern");
	}

	void Update () 
	{
		// Escape quits only after death; while alive this script ignores it.
		if (Input.GetKeyDown(KeyCode.Escape) && dead)
			Application.Quit();

		if (dead)
			return;

		isChased = IsChased();

		glitchLevel = GetGlitchLevel();

		// Health drains 0.1 per second and gains glitchLevel/2 per second, so it only rises when
		// glitchLevel exceeds 0.2; at glitchLevel 1 the net gain is 0.4 per second, from 0 to 1 in
		// 2.5 seconds.
		health -= Time.deltaTime / 10f;
		health += (Time.deltaTime * glitchLevel / 2f);
		health = Mathf.Clamp01(health);

		insanity -= Time.deltaTime / 30f;
		// Insanity decays by 1/30 per second but is clamped to no less than health, so it can
		// never fall below health.
		insanity = Mathf.Clamp(insanity, health, 1);

		StaticEffects();



		// Death needs health near its maximum and a strong glitch in the same frame; Die still
		// does nothing unless canDie is set.
		if (health > 0.99f && glitchLevel > 0.8f)
		{
			Die();
		}


	}

	void StaticEffects ()
	{
		// The (1 + health) factor scales each analog effect up to double at full health.
		analogGlitch.scanLineJitter = scanlineFalloff.Evaluate(glitchLevel) * (1 + health) + (health * 0.2f);
		analogGlitch.verticalJump = verticalFalloff.Evaluate(glitchLevel) * (1 + health);
		analogGlitch.horizontalShake = horizontalFalloff.Evaluate(glitchLevel) * (1 + health) + shake;
		analogGlitch.colorDrift = colorDriftFalloff.Evaluate(glitchLevel) * (1 + health);
		static1.volume = static1Falloff.Evaluate(glitchLevel);
		static2.volume = static2Falloff.Evaluate(glitchLevel);
		digitalGlitch.intensity = digitalFalloff.Evaluate(health);
		heartbeat.volume = insanity;
	}

	public void Die ()
	{
		if (dead)
			return;

		// With canDie false, both this check and Attack calls from NPCs have no effect.
		if (!canDie)
			return;

		static3.Play();
		static2.Stop();
		static1.Stop();
		digitalGlitch.intensity = 1;
		dead = true;
	}

	public void Shake ()
	{
		StartCoroutine(ShakeRoutine());
	}

	IEnumerator ShakeRoutine ()
	{
		float t = 0;
		while (t < 1.0f)
		{
			// t advances 2.5 per second, so shake falls from about 0.56 to 0 over roughly 0.4
			// seconds; overlapping Shake calls each write this same field.
			shake = (1 - t) / 1.8f;
			yield return null;

			t += Time.deltaTime * 2.5f;
		}
		shake = 0;
	}

	public void RestartGame ()
	{
		// Reloads the currently loaded level.
		Application.LoadLevel(Application.loadedLevel);
	}

	float GetGlitchLevel ()
	{
		float value = 0;
		for (int i = 0; i < lights.Length; i++)
		{
			float dist = Vector3.Distance(transform.position, lights[i].transform.position);

			float darkness = lights[i].GetDarknessValue();
			// The strongest single light wins rather than a sum; for example falloff 0.8 with
			// darkness 1 gives 0.8, and a lantern value of 0.3 leaves 0.5.
			float val = falloff.Evaluate(dist) * darkness;
			if (val > value)value = val;
		}
		float ldist = Vector3.Distance(transform.position, lantern.transform.position);
		float lval = lanternFalloff.Evaluate(ldist);
		value = Mathf.Clamp01(value - lval);
		return value;
	}

	public bool IsChased ()
	{
		GameObject[] chasers = GameObject.FindGameObjectsWithTag("Chaser");
		for (int i = 0; i < chasers.Length; i++)
		{
			// Any object tagged Chaser within 6 units counts as chasing.
			if (Vector3.Distance(transform.position, chasers[i].transform.position) < 6)
			{
				return true;
			}
		}
		return false;
	}

}
