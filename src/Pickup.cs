/*
 * Lets the player pick up rigidbodies and use tagged objects at a point pickupDist ahead of the
 * camera. A held body is parented to the camera and made kinematic, then released on mouse-up.
 * Each frame a wall raycast pulls it in, and once per second HoldTick is sent to it.
 */
using UnityEngine;

public class Pickup : MonoBehaviour 
{
	public static Pickup instance;
	public float pickupDist;
	public float pickupRadius;
	public LayerMask wallLayer;
	Rigidbody[] allbodies;
	Rigidbody heldObject;
	int lastTick;

	void Awake ()
	{
		// Bodies are collected once, so rigidbodies created later cannot be picked up.
		allbodies = FindObjectsOfType<Rigidbody>();
		instance = this;
	}

	void Update () 
	{
		CheckPickup();
		DragObject();

		if (Input.GetKeyDown(KeyCode.E))
		{
			GameObject[] useables = GameObject.FindGameObjectsWithTag("Useable");
			for (int i = 0; i < useables.Length; i++)
			{
				// The first Useable in search order within pickupRadius of the aim point receives
				// Use; returning early skips that frame's HoldTick check.
				float dist = Vector3.Distance(Camera.main.transform.position + Camera.main.transform.forward * pickupDist, useables[i].transform.position);

				if (dist < pickupRadius)
				{
					useables[i].SendMessage("Use",SendMessageOptions.DontRequireReceiver);
					return;
				}
			}
		}

		// Time.time truncated to whole seconds makes HoldTick fire about once per second.
		if (lastTick != (int)Time.time)
		{
			lastTick = (int)Time.time;
			if (heldObject)
				heldObject.SendMessage("HoldTick", SendMessageOptions.DontRequireReceiver);
		}
	}

	void CheckPickup()
	{
		// A press picks up the first body in array order near the aim point; releasing the button
		// drops it.
		if (Input.GetMouseButtonDown(0))
		{
			//Attempt pickup
			for (int i = 0; i < allbodies.Length; i++)
			{
				float dist = Vector3.Distance(Camera.main.transform.position + Camera.main.transform.forward * pickupDist, allbodies[i].transform.position);
				if (dist < pickupRadius)
				{
					PickupObject(allbodies[i]);
					return;
				}
			}
		}
		else if (heldObject && !Input.GetMouseButton(0))
		{
			DropObject();
		}
	}

	void PickupObject (Rigidbody pickup)
	{
		heldObject = pickup;
		heldObject.transform.parent = Camera.main.transform;
		// Kinematic stops physics moving the object while it follows the camera.
		heldObject.isKinematic = true;
	}

	public void DropObject ()
	{
		if (!heldObject)
			return;

		heldObject.isKinematic = false;
		// Unparenting returns the object to world space where it is.
		heldObject.transform.parent = null;
		heldObject = null;
	}

	void DragObject ()
	{
		if (heldObject)
		{
			Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 10, wallLayer))
			{
				// Keeps the object 0.2 in front of a wall within 10 units, at most pickupDist
				// away; a wall at 1.5 with pickupDist 2 gives 1.3. With no wall hit, its position
				// is left unchanged.
				float pullDist = Mathf.Min(hit.distance - 0.2f, pickupDist);
				heldObject.transform.localPosition = new Vector3(0, 0, pullDist);
			}
		}
	}

	void OnDrawGizmosSelected () 
	{
		Gizmos.DrawWireSphere (Camera.main.transform.position + Camera.main.transform.forward * pickupDist, pickupRadius);
	}
}
