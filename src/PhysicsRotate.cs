/*
 * Spins a rigidbody about its Y axis when Activate is given a world point; EndGame freezes it by
 * making it kinematic.
 */
using UnityEngine;

public class PhysicsRotate : MonoBehaviour {
	public int force;
	
	public void Update () {
		Debug.DrawRay(transform.position, Vector3.up*10, Color.blue);
	}
	
	public void Activate (Vector3 position) {
		Vector3 relativePos = transform.InverseTransformPoint(position);
		// Only points behind the object count: local z of 0 to -5 gives a factor of 0 to 5.
		float mult = Mathf.Abs(Mathf.Clamp(relativePos.z, -5, 0));
		
		Debug.Log (mult+", "+relativePos);
		
		// Example: force 100, local x 1, z -3 gives 100/2*3 = 150.
		float turnForce = force/(relativePos.x+1)*mult;
		rigidbody.AddTorque(0,turnForce,0);
	}
	public void EndGame () {
		rigidbody.isKinematic = true;
	}
}
