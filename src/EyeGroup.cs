/*
 * Shows and hides a group of Eye objects based on a set of lights. The eyes appear only when the
 * player is farther than playerMaxRange, every listed light is off, and no eye's box already holds
 * the player. They are hidden again as soon as any listed light leaves the Off state.
 */
using UnityEngine;

public class EyeGroup : MonoBehaviour 
{
	public LightEntity[] lights = new LightEntity[0];
	public Eye[] eyes = new Eye[0];
	public float playerMaxRange = 1;

	bool on = false;

	void Start ()
	{
		// Hiding the eyes at start makes the on flag match their actual active state, whatever the
		// scene had.
		DisableEyes();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!on)
		{
			// Eye.IsPlayerVisible only reads transforms, so it works while the eyes are inactive;
			// this keeps an eye from appearing with the player already inside its box.
			if (Vector3.Distance(transform.position, PlayerController.instance.transform.position) > playerMaxRange && AllLightsOff() && !CanEyeSeePlayer())
				EnableEyes();
		}
		if (on)
		{
			if (!AllLightsOff())
				DisableEyes();
		}
	}

	bool AllLightsOff ()
	{
		// An empty lights array counts as all off.
		for (int i = 0;i < lights.Length; i++)
		{
			if (lights[i].state != LightEntity.State.Off)
				return false;
		}

		return true;
	}

	bool CanEyeSeePlayer ()
	{
		for (int i = 0; i < eyes.Length; i++)
		{
			if (eyes[i].IsPlayerVisible())
				return true;
		}

		return false;
	}

	void EnableEyes ()
	{
		on = true;
		foreach (Eye e in eyes)
			e.gameObject.SetActive(true);
	}

	void DisableEyes ()
	{
		on = false;
		foreach (Eye e in eyes)
			e.gameObject.SetActive(false);
	}

	void OnDrawGizmosSelected ()
	{
		Color c = Gizmos.color;
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.position, playerMaxRange);

		for (int i = 0; i < eyes.Length; i++)
		{
			Gizmos.DrawLine(transform.position, eyes[i].transform.position);
		}

		for (int i = 0; i < lights.Length; i++)
		{
			Gizmos.DrawLine(transform.position, lights[i].transform.position);
		}

		Gizmos.color = c;
	}



}
