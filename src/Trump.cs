/*
 * NPC that, after seeing the player continuously for two seconds, places a wall at a WallPosition
 * near the midpoint between itself and the player. It then stops and deactivates itself. It chases
 * and attacks through NPCBase until then.
 */
using UnityEngine;

public class Trump : NPCBase 
{
	public GameObject wallPrefab;
	WallPosition[] wallpositions;
	bool wallSet;
	float lastNotSeen;

	// Use this for initialization
	void Start () 
	{
		wallpositions = FindObjectsOfType<WallPosition>();
		agent.Resume();
		wallSet = false;
	}
	
	protected override void Update ()
	{
		base.Update();
		if (!wallSet)
		{
		if (IsPlayerVisible())
		{
		// lastNotSeen is refreshed on every frame the player is hidden, so only unbroken sight for
		// over 2 seconds qualifies.
		if ((lastNotSeen + 2f) < Time.time)
				PutUpAWall();
		}
		else
		{
			lastNotSeen = Time.time;
		}
		}
	}

	void PutUpAWall ()
	{
		// If no WallPosition lies within 1.5 units of the midpoint, nothing happens and it retries
		// next frame.
		Vector3 midPlayer = (transform.position + PlayerController.instance.transform.position) / 2f;
		for (int i = 0; i < wallpositions.Length; i++)
		{
			if (Vector3.Distance(wallpositions[i].transform.position, midPlayer) < 1.5f)
			{
				Instantiate(wallPrefab, wallpositions[i].transform.position, wallpositions[i].transform.rotation);
				agent.Stop();
				wallSet = true;
				gameObject.SetActive(false);
				break;
			}
		}
	}
}
