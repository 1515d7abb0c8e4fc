/*
 * Object that steals itself after being held. Pickup sends HoldTick about once per second while
 * holding it. When the ticks run out, it swaps to the second renderer and plays a sound, then two
 * seconds later is dropped and moved to a random spot tagged JewSpot.
 */
using UnityEngine;

public class Jew : MonoBehaviour 
{
	public MeshRenderer normal;
	public MeshRenderer jew;
	public AudioSource src;
	public int holdTicks;
	public int minTicks = 60;
	public int maxTicks = 300;

	void Start ()
	{
		// A holdTicks of 0 in the inspector gets a random value; the integer Random.Range excludes
		// maxTicks, so the default gives 60 to 299.
		if (holdTicks == 0)
			holdTicks = Random.Range(minTicks, maxTicks);
	}

	public void HoldTick ()
	{
		holdTicks--;

		if (holdTicks <= 0)
			Steal ();
	}

	public void Steal ()
	{
		normal.enabled = false;
		jew.enabled = true;
		src.Play();
		Invoke("Poof", 2f);
		// The countdown is reset here, so the next hold starts fresh after relocation.
		holdTicks = Random.Range(minTicks, maxTicks);
	}

	public void Poof ()
	{
		Pickup.instance.DropObject();
		GameObject[] spots = GameObject.FindGameObjectsWithTag("JewSpot");
		int s = Random.Range(0, spots.Length);
		transform.position = spots[s].transform.position;
		normal.enabled = true;
		jew.enabled = false;
		src.Stop();
	}
}
