/*
 * Periodically spawns an NPC below a random light while lights are active. The light must be dark,
 * not permanent, have no friends, not see the player, and be over 20 units from the player. The
 * live count, capped by maxNPCs, drops through each NPC's onDeath.
 */
using UnityEngine;

public class NPCSpawner : MonoBehaviour 
{
	public NPCBase trump;
	public NPCBase face;
	public int maxNPCs = 1;
	float nextSpawn;
	int currentNpcs;

	void Start ()
	{
		nextSpawn = Time.time + Random.Range(20f, 60f);
	}


	void Update () 
	{
		if (!LightEntity.active)
			return;

		if (nextSpawn < Time.time)
		{
			Spawn();
		}
	}


	void Spawn ()
	{
		// At the cap, nextSpawn is not rescheduled, so Spawn is retried every frame until a count
		// drops.
		if (maxNPCs <= currentNpcs) 
			return;
			
		int l = Random.Range(0, GlitchManager.instance.lights.Length);
		LightEntity light = GlitchManager.instance.lights[l];

		// Failing any condition skips this spawn but still reschedules the next attempt below.
		if (!light.permanent && light.friends.Length == 0)
		{
		if (!light.IsPlayerVisible ())
		{
		if (light.state == LightEntity.State.Off)
		{
		if (Vector3.Distance(light.transform.position, PlayerController.instance.transform.position) > 20)
		{
		// Holding D, U, M and P together spawns the trump prefab; otherwise face is used.
		NPCBase NPC = (Instantiate(Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.U) && Input.GetKey(KeyCode.M) && Input.GetKey(KeyCode.P)? trump.gameObject : face.gameObject,
		light.transform.position + Vector3.down, Quaternion.identity) as GameObject).GetComponent<NPCBase>();
		NPC.onDeath += OnNPCDeath;
		currentNpcs++;
		}
		}
		}
		}
		// Later attempts come every 20 to 40 seconds, after the first at 20 to 60.
		nextSpawn = Time.time + Random.Range(20f, 40f);
	}

	public void OnNPCDeath ()
	{
		currentNpcs--;
	}
}
