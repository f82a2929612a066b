/*
 * Applies a friction-like slowdown to the horizontal velocity of this object's rigidbody each
 * physics step, leaving vertical velocity untouched.
 */
using UnityEngine;

public class Friction : MonoBehaviour {
	public Vector3 deltaVelocity;
	public Vector3 xyVelocity;
	public float cof = 1;
	// Use this for initialization
	public void Start () {
	
	}
	
	// Update is called once per frame
	public void FixedUpdate () {
		if (rigidbody.isKinematic)
			return;
		
		xyVelocity = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
		
		// Gravity's y is negative, so delta points along the motion; with gravity y -9.81, cof 1
		// and a 0.02 s step its length is about 0.196.
		deltaVelocity = -1 * xyVelocity.normalized * cof * Physics.gravity.y * Time.deltaTime;
		
		// If subtracting delta would overshoot and reverse the motion, horizontal velocity is set
		// to zero instead.
		if (deltaVelocity.sqrMagnitude > xyVelocity.sqrMagnitude) {
			Vector3 endVel = new Vector3(0, rigidbody.velocity.y, 0);
			rigidbody.velocity = endVel;
		}
		else
			rigidbody.velocity-=deltaVelocity;
	}
}
