/*
 * Pushes rigidbodies tagged Player, AI or PlayerModel while they stay in this trigger, acting on
 * the collider parent's rigidbody; entering only wakes that body so the pushes in OnTriggerStay
 * take effect.
 */
using UnityEngine;

public class Hairdryer : MonoBehaviour {

	public Vector3 pushDirection;

	void OnTriggerEnter(Collider objectHit)
	{
        if (objectHit.collider.CompareTag("Player") || objectHit.collider.CompareTag("AI") || objectHit.collider.CompareTag("PlayerModel"))
        {
			if(!objectHit.transform.parent.rigidbody)
				return;

			objectHit.transform.parent.rigidbody.WakeUp();
		}
	}
	
	void OnTriggerStay(Collider objectHit)
	{
        if (objectHit.collider.CompareTag("Player") || objectHit.collider.CompareTag("AI") || objectHit.collider.CompareTag("PlayerModel"))
        {
			if(!objectHit.transform.parent.rigidbody)
				return;
					
			objectHit.transform.parent.rigidbody.WakeUp();

			// A body sharing this object's root is pushed along the reverse of pushDirection, and
			// any other body along it, both turned from local to world space.
			if(objectHit.transform.root == transform.root)
				objectHit.transform.parent.rigidbody.AddForce(transform.TransformDirection(-pushDirection));
			else
				objectHit.transform.parent.rigidbody.AddForce(transform.TransformDirection(pushDirection));
		}
	}
}
