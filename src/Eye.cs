/*
 * Eye is an NPC whose player check is a box placed relative to its own position instead of a
 * raycast, and whose death only deactivates it, so EyeGroup can show it again later.
 */
using UnityEngine;

public class Eye : NPCBase 
{
	public Bounds playerBounds;

	MeshRenderer render;

	void Start ()
	{
		render = GetComponent<MeshRenderer>();
	}

	public override bool IsPlayerVisible ()
	{
		return playerBounds.Contains(PlayerController.instance.transform.position - transform.position);
	}

	void OnDrawGizmosSelected ()
	{
		Color c = Gizmos.color;
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.position, attackRange);
		Gizmos.DrawWireCube(transform.position + playerBounds.center, playerBounds.size);
		Gizmos.color = c;
	}

	public override void Die ()
	{
		gameObject.SetActive(false);
	}
}
