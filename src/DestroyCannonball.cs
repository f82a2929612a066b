/*
 * Trigger that sends "Detonate" to any entering object tagged "CannonBall"; RequireReceiver makes
 * Unity log an error if nothing handles it.
 */
using UnityEngine;

public class DestroyCannonball : MonoBehaviour {

	public void Start () {
		
	}
	
	public void Update () {
	}

	public void OnTriggerEnter(Collider objectHit) {
		if (objectHit.CompareTag("CannonBall")) {
		    objectHit.transform.SendMessage("Detonate", SendMessageOptions.RequireReceiver);
		}
	}

}
