/*
 * Reveals the paleMan object and its audio when the player is in a box around this object while
 * chased. The lantern must also be outside lanternMinRange. A random timer toggles the feature on
 * and off, and onOverride keeps it on.
 */
using UnityEngine;

public class PaleMan : MonoBehaviour 
{
	public Bounds triggerArea;
	public GameObject paleMan;
	public float lanternMinRange;
	public AudioSource audio;

	Bounds worldBounds;
	bool on;
	float nextToggle;
	public bool onOverride;

	void Start ()
	{
		worldBounds = triggerArea;
		// The local box is moved to world space once, so later movement of this object is not
		// tracked.
		worldBounds.center += transform.position;
		nextToggle = Time.time + Random.Range(30f, 100f);
	}	

	void Update ()
	{
		if (Time.time > nextToggle)
		{
			on = !on;
			// Both branches use the same 30 to 100 second range.
			nextToggle = Time.time + (on? Random.Range(30f, 100f) : Random.Range(30f, 100f));
		}

		if (onOverride || on)
		{
			if (GlitchManager.instance.isChased && IsPlayerInTrigger() && !IsLanternClose())
			{
				// Nothing here hides paleMan again once it is shown.
				paleMan.SetActive(true);
				if (!audio.isPlaying)
					audio.Play();
			}
		}
	}

	bool IsPlayerInTrigger ()
	{
		return worldBounds.Contains(PlayerController.instance.transform.position);
	}

	bool IsLanternClose ()
	{
		// Measures the lantern from this object's position, not from the player.
		return Vector3.Distance(transform.position, GlitchManager.instance.lantern.transform.position) < lanternMinRange;
	}

	void OnDrawGizmosSelected ()
	{
		Color c = Gizmos.color;
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position + triggerArea.center, triggerArea.size);
		Gizmos.color = c;
	}

}
