/*
 * Pushes players away from this trigger for every physics step they stay inside it.
 */
using UnityEngine;

public class RejectPlayer : MonoBehaviour {


	private Transform thisTransform;
	public float rejectForce = 1000f;

	// Use this for initialization
	private void Awake () {
		thisTransform = transform;
	}

	// Update is called once per frame
	private void Update () {
	}

	public void OnTriggerStay (Collider objectHit) {
		if (objectHit.collider.CompareTag("Player")) {
			// Force points from this object's position toward the player's, with fixed strength
			// rejectForce.
			objectHit.rigidbody.AddForce((objectHit.transform.position-thisTransform.position).normalized*rejectForce);
		}
		if (objectHit.collider.CompareTag("PlayerModel")) {
			// For PlayerModel colliders the push goes to the parent's rigidbody.
			objectHit.transform.parent.rigidbody.AddForce((objectHit.transform.position-thisTransform.position).normalized*rejectForce);
		}
	}
}
