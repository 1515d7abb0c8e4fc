/*
 * Base for chasing NPCs. Awake caches an optional NavMeshAgent, and Update steers it toward the
 * player and calls Attack inside attackRange. The default Attack kills the player via
 * GlitchManager. Die destroys the object and raises onDeath, which NPCSpawner uses to count live
 * NPCs.
 */
using UnityEngine;

public abstract class NPCBase : MonoBehaviour 
{
	public delegate void OnDeath();

	public float attackRange;
	public bool follow;

	public OnDeath onDeath;

	protected NavMeshAgent agent;

	// Use this for initialization
	void Awake () 
	{
		agent = GetComponent<NavMeshAgent>();
	}
	
	// Update is called once per frame
	protected virtual void Update () 
	{
		// NPCs without an agent skip movement but still attack by distance.
		if (agent)
			agent.destination = PlayerController.instance.transform.position;


		if (Vector3.Distance(transform.position, PlayerController.instance.transform.position) < attackRange)
		{
			Attack();
		}
	}

	protected virtual void Attack ()
	{
		GlitchManager.instance.Die();
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.DrawWireSphere(transform.position, attackRange);
	}

	/// <summary>
	/// Visible only when the first thing the ray hits is tagged Player.
	/// </summary>
	public virtual bool IsPlayerVisible ()
	{
		Ray ray = new Ray(transform.position, PlayerController.instance.transform.position - transform.position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
		{
			if (hit.transform.tag == "Player")
				return true;
		}

		return false;
	}

	public virtual void Die ()
	{
		Destroy(gameObject);
		onDeath.Invoke();
	}
}
