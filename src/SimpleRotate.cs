/*
 * Spins the object every frame, speed degrees per second, opposite to rotateDirection, in world or
 * local space.
 */
using UnityEngine;

public class SimpleRotate : MonoBehaviour {
	public bool world;
	public int speed = 5;
	public Vector3 rotateDirection = Vector3.up;
	
	public void Update () {
		if (world)
			transform.Rotate(-rotateDirection * Time.deltaTime * speed, Space.World);
		else
			transform.Rotate(-rotateDirection * Time.deltaTime * speed);
	}
}
