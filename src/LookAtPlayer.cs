using UnityEngine;

public class LookAtPlayer : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{
		transform.rotation = Quaternion.LookRotation(transform.position - PlayerController.instance.transform.position);
	}
}
