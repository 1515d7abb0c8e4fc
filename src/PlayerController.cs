/*
 * Publishes the controller as instance in Awake, then moves and turns the player from input in
 * Update.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour 
{
	public static PlayerController instance;
	public float walkSpeed = 3;
	public float turnSpeed = 1.5f;

	void Awake ()
	{
		instance = this;
	}

	// W/A/S/D walk the way the player faces, the mouse turns it.
	void Update ()
	{
		Vector3 right = Vector3.Cross(Vector3.up, transform.forward);
		Vector3 move = Vector3.zero;
		if (Input.GetKey(KeyCode.W))
			move += transform.forward;
		if (Input.GetKey(KeyCode.S))
			move -= transform.forward;
		if (Input.GetKey(KeyCode.D))
			move += right;
		if (Input.GetKey(KeyCode.A))
			move -= right;

		// Keys add unit vectors without normalizing, so W with D moves about 4.24 units a second
		// at walkSpeed 3.
		transform.position += move * walkSpeed * Time.deltaTime;
		transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * turnSpeed, 0);
	}
}
