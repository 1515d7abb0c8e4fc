/*
 * Light that cycles between on, flickering and off on random timers while the static active flag
 * is set. Start applies the inspector state, and Update advances state when nextEvent passes.
 * GetDarknessValue reports to GlitchManager how dark the player is near this light, lowered by any
 * lit friend.
 */
using UnityEngine;

public class LightEntity : MonoBehaviour 
{
	public enum State
	{
		On,
		Flicker,
		Off
	}

	/// <summary>
	/// Shared by all lights; while false no light changes state and NPCSpawner does not spawn.
	/// </summary>
	public static bool active;
	public bool permanent;
	/// <summary>
	/// Each friend caps this light's darkness at the friend's own value; NPCSpawner never spawns at
	/// a light that has friends.
	/// </summary>
	public LightEntity[] friends;
	public State state;

	public AudioClip flickerSFX;
	public AudioClip toggleSFX;
	AudioSource audio;
	Light light;
	float nextEvent;
	float nextFlicker;

	void Awake ()
	{
		light = GetComponentInChildren<Light>();
		audio = GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start ()
	{ 
		// A Flicker state set in the inspector becomes Off here, because only On switches on.
		Switch(state == State.On);
	}
	
	void Update ()
	{
		if (!active || permanent)
			return;
			
		if (Time.time > nextEvent)
		{
			switch (state)
			{
				case State.On:
				Flicker();
				break;
				
				case State.Flicker:
				// Flickering ends with a 10% chance of coming back on and 90% of going off.
				Switch(Random.Range(0f, 1f) < 0.1f);
				break;
				
				case State.Off:
				Switch(true);
				break;
			}
		}
		if (state == State.Flicker && Time.time > nextFlicker)
		{
			nextFlicker = Time.time + Random.Range(0.1f, 0.5f);
			// Alternates brightness: below 2 goes to 6, otherwise to 1, so the first toggle after
			// Switch's 8 drops to 1.
			light.intensity = (light.intensity < 2)? 6 : 1;
		}
	}

	public void Switch (bool on)
	{
		audio.loop = false;
		audio.PlayOneShot(toggleSFX);
		state = on? State.On : State.Off;
		light.enabled = on;
		light.intensity = 8;
		// An on light lasts 5 to 250 seconds before flickering, an off light 5 to 150 seconds
		// before turning on.
		nextEvent = Time.time + (on? Random.Range(5f, 250f) : Random.Range(5f, 150f));
	}

	public void Flicker ()
	{
		audio.loop = true;
		audio.clip = flickerSFX;
		audio.Play();
		state = State.Flicker;
		light.enabled = true;
		nextFlicker = Time.time + Random.Range(0.2f, 0.8f);
		nextEvent = Time.time + Random.Range(2f, 10f);
	}

	public float GetDarknessValue (bool checkFriends = true)
	{
		// Off counts as full darkness 1, Flicker 0.2, On 0.
		float result = 1;
		switch (state)
		{
			case State.Off:
			result = 1;
			break;
			case State.Flicker:
			result = 0.2f;
			break;
			case State.On:
			result = 0;
			break;
		}

		float dist = Vector3.Distance(PlayerController.instance.transform.position, transform.position + Vector3.down);

		// Darkness only counts within 10 units of a point one unit below the light; anything not
		// tagged Player blocking the ray toward the player zeroes it. If the ray hits nothing
		// before reaching the player, the value stays.
		if (result > 0 && dist < 10f)
		{
			Ray ray = new Ray(transform.position + Vector3.down, PlayerController.instance.transform.position - (transform.position + Vector3.down));
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, dist))
			{
				if (hit.transform.tag != "Player")
					result = 0;
			}
		}
		else
		{
			result = 0;
		}

		if (checkFriends)
		foreach(LightEntity f in friends)
		{
			// Friends are queried with checkFriends false, so mutual friends do not recurse; the
			// result is the lowest value found.
			float val = f.GetDarknessValue(false);
			
			if (result > val)
				result = val;
		}


		return result;
	}

	void OnDrawGizmos ()
	{
		for (int i = 0; i < friends.Length; i++)
		{
			Vector3 dir = (friends[i].transform.position - transform.position).normalized;
			Vector3 offset = Vector3.Cross(dir, Vector3.up) * 0.1f;
			Gizmos.DrawLine(offset + transform.position, offset + friends[i].transform.position);
		}
	}

	public bool IsPlayerVisible ()
	{
		// Unlike the darkness ray, this starts at the light itself and has no length limit.
		Ray ray = new Ray(transform.position, PlayerController.instance.transform.position - transform.position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
		{
			if (hit.transform.tag == "Player")
				return true;
		}

		return false;
	}
}
